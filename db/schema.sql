-- POLST registry schema for PostgreSQL (stands in for the original SQL Server database).
-- Run on a fresh database as the owner of the application's objects, e.g.
--   psql -v ON_ERROR_STOP=1 -d polst -f db/schema.sql
-- Creates every table the Polst providers use, the lookup rows (a handful each) and the three
-- seeded accounts (admin / dataentry / reader, passwords in README). Identifiers are lower-case and
-- unquoted. Safe to run again: tables are created only when missing and seed rows are skipped when
-- their key exists.
-- Lookup ids are fixed where the code relies on them (statuses, form versions, ROI, CPR, medical
-- interventions, signature relationship 6 = "Other" with description). Columns that refer to a
-- lookup a form may leave unanswered hold -1 for "none" and so carry no foreign key.

-- ---------------------------------------------------------------------------------------------
-- Users (sign-in stand-in, UserProvider). passwordhash = Base64(SHA256(saltBytes ++ UTF8(password))),
-- passwordsalt = Base64 of 16 random bytes.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS users (
    userid uuid PRIMARY KEY,
    username varchar(100) NOT NULL UNIQUE,
    passwordhash varchar(200) NOT NULL,
    passwordsalt varchar(100) NOT NULL,
    firstname varchar(100),
    lastname varchar(100),
    role varchar(50) NOT NULL,
    email varchar(200),
    isactive boolean NOT NULL DEFAULT true
);

INSERT INTO users (userid, username, passwordhash, passwordsalt, firstname, lastname, role, email) VALUES
    ('5d8d02b1-996c-41ec-be16-a5cd8fddb4c6', 'admin', 'ny03Q3mMGISIHAKdtUVGcm7Pozec+UF3XHWbSQDMZHA=', 'PB6rQ83fVUp+DvG4qR3ZVA==', 'Ada', 'Admin', 'admin', 'admin@example.org'),
    ('e5cc23aa-85e9-40d7-b5e1-4e67200a75e5', 'dataentry', 'SChz6B9TXTB/n/XfZJ6YUalXcMDkmEzZNGvt3MigqqE=', 'iTtq+QGAFmqCnNEXNZg4oA==', 'Dana', 'Entry', 'dataentry', 'dataentry@example.org'),
    ('2293ef29-2361-4b5f-85a2-a9bbe3fc8d1d', 'reader', 'T5yMAWCu4lMZfF3FvIB6NE39hAY1VsEoc4KDNionusg=', '6U4z7NJSq8bqPkuoEXPTtg==', 'Rita', 'Reader', 'User', 'reader@example.org')
ON CONFLICT DO NOTHING;

-- ---------------------------------------------------------------------------------------------
-- Places
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS state (
    stateid varchar(2) PRIMARY KEY,
    state varchar(50) NOT NULL
);

INSERT INTO state (stateid, state) VALUES
    ('CA', 'California'),
    ('ID', 'Idaho'),
    ('NV', 'Nevada'),
    ('OR', 'Oregon'),
    ('WA', 'Washington')
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS county (
    countyid integer PRIMARY KEY,
    county varchar(50) NOT NULL,
    stateid varchar(2) NOT NULL REFERENCES state (stateid)
);

INSERT INTO county (countyid, county, stateid) VALUES
    (1, 'Multnomah', 'OR'),
    (2, 'Washington', 'OR'),
    (3, 'Clackamas', 'OR'),
    (4, 'Lane', 'OR'),
    (5, 'Marion', 'OR'),
    (6, 'Clark', 'WA')
ON CONFLICT DO NOTHING;

-- Share of a zip code's population living in each county.
CREATE TABLE IF NOT EXISTS zipcodecounty (
    zip varchar(10) NOT NULL,
    countyid integer NOT NULL REFERENCES county (countyid),
    percent numeric(5,2) NOT NULL,
    PRIMARY KEY (zip, countyid)
);

INSERT INTO zipcodecounty (zip, countyid, percent) VALUES
    ('97201', 1, 100),
    ('97035', 3, 85),
    ('97035', 1, 10),
    ('97035', 2, 5),
    ('97223', 2, 100),
    ('97301', 5, 100),
    ('97401', 4, 100),
    ('98660', 6, 100)
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS gender (
    genderid varchar(1) PRIMARY KEY,
    gender varchar(20) NOT NULL
);

INSERT INTO gender (genderid, gender) VALUES
    ('F', 'Female'),
    ('M', 'Male'),
    ('U', 'Unknown')
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS facility (
    facilityid serial PRIMARY KEY,
    name varchar(200) NOT NULL,
    address varchar(200),
    aptnumber varchar(50),
    city varchar(100),
    stateid varchar(2) REFERENCES state (stateid),
    countyid integer REFERENCES county (countyid),
    zip varchar(10),
    active boolean NOT NULL DEFAULT true,
    isdefault boolean NOT NULL DEFAULT false
);

INSERT INTO facility (facilityid, name, address, aptnumber, city, stateid, countyid, zip, active, isdefault) VALUES
    (1, 'Private Residence', NULL, NULL, NULL, NULL, NULL, NULL, true, true),
    (2, 'Rose Garden Care Center', '1200 SW Park Ave', NULL, 'Portland', 'OR', 1, '97201', true, false),
    (3, 'Evergreen Assisted Living', '400 Main St', 'Suite 2', 'Vancouver', 'WA', 6, '98660', true, false),
    (4, 'Old Mill Nursing Home', '77 Mill St SE', NULL, 'Salem', 'OR', 5, '97301', false, false)
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS hospice (
    hospiceid serial PRIMARY KEY,
    hospice varchar(200) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO hospice (hospiceid, hospice, active) VALUES
    (1, 'Providence Hospice', true),
    (2, 'Kaiser Permanente Hospice', true),
    (3, 'Willamette Valley Hospice', false)
ON CONFLICT DO NOTHING;

-- ---------------------------------------------------------------------------------------------
-- Participant lookups and participants
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS participantstatus (
    participantstatusid integer PRIMARY KEY,
    participantstatus varchar(50) NOT NULL
);

INSERT INTO participantstatus (participantstatusid, participantstatus) VALUES
    (1, 'Active'),
    (2, 'Un-registered')
ON CONFLICT DO NOTHING;

CREATE SEQUENCE IF NOT EXISTS registryid_seq START 100001;

-- Residence address in the plain columns; the separate mailing address (hasmailingaddress) in
-- the mailing* columns.
CREATE TABLE IF NOT EXISTS participant (
    participantid serial PRIMARY KEY,
    registryid varchar(20) NOT NULL UNIQUE DEFAULT nextval('registryid_seq')::text,
    lastname varchar(100) NOT NULL,
    firstname varchar(100) NOT NULL,
    middlename varchar(100),
    aliasname varchar(200),
    ssn varchar(11),
    email varchar(200),
    birthmonth integer NOT NULL,
    birthday integer NOT NULL,
    birthyear integer NOT NULL,
    genderid varchar(1),
    incareof varchar(200),
    address varchar(200),
    apartmentnumber varchar(50),
    city varchar(100),
    stateid varchar(2),
    zip varchar(10),
    countyid integer,
    facilityid integer,
    hospiceid integer,
    hasmailingaddress boolean NOT NULL DEFAULT false,
    mailingincareof varchar(200),
    mailingaddress varchar(200),
    mailingaptnumber varchar(50),
    mailingcity varchar(100),
    mailingstateid varchar(2),
    mailingzip varchar(10),
    note text,
    printdate timestamp,
    participantstatusid integer NOT NULL DEFAULT 1 REFERENCES participantstatus (participantstatusid),
    createdby uuid,
    createddate timestamp NOT NULL DEFAULT now(),
    modifiedby uuid,
    modifieddate timestamp
);

CREATE INDEX IF NOT EXISTS participant_name_idx ON participant (lower(lastname), lower(firstname));

-- ---------------------------------------------------------------------------------------------
-- POLST form lookups
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS registryformstatus (
    rformstatusid integer PRIMARY KEY,
    rformstatus varchar(50) NOT NULL
);

INSERT INTO registryformstatus (rformstatusid, rformstatus) VALUES
    (1, 'Active'),
    (2, 'Archived'),
    (3, 'Pending'),
    (4, 'Unmatched')
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS registryformversion (
    rformversionid integer PRIMARY KEY,
    rformversion varchar(50) NOT NULL
);

INSERT INTO registryformversion (rformversionid, rformversion) VALUES
    (1, 'Original (2009)'),
    (2, '2011'),
    (3, 'V4.1')
ON CONFLICT DO NOTHING;

-- Section A
CREATE TABLE IF NOT EXISTS cpr (
    cprid integer PRIMARY KEY,
    cpr varchar(100) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO cpr (cprid, cpr) VALUES
    (1, 'Attempt Resuscitation/CPR'),
    (2, 'Do Not Attempt Resuscitation/DNR')
ON CONFLICT DO NOTHING;

-- Section B (listed by id: Comfort Measures Only first)
CREATE TABLE IF NOT EXISTS medintervention (
    medinterventionid integer PRIMARY KEY,
    medintervention varchar(100) NOT NULL,
    medinterventiondesc varchar(1000),
    active boolean NOT NULL DEFAULT true
);

INSERT INTO medintervention (medinterventionid, medintervention, medinterventiondesc) VALUES
    (1, 'Comfort Measures Only', 'Use medication by any route, positioning, wound care and other measures to relieve pain and suffering. Transfer to hospital only if comfort needs cannot be met in current location.'),
    (2, 'Limited Additional Interventions', 'In addition to care described in Comfort Measures Only, use medical treatment, IV fluids and cardiac monitor as indicated. Do not use intubation or mechanical ventilation.'),
    (3, 'Full Treatment', 'In addition to care described in Comfort Measures Only and Limited Additional Interventions, use intubation, advanced airway interventions, mechanical ventilation and cardioversion as indicated.'),
    (4, 'Not Filled Out', 'Section B was left blank on the form.')
ON CONFLICT DO NOTHING;

-- Section C of the original form
CREATE TABLE IF NOT EXISTS antibiotic (
    antibioticid integer PRIMARY KEY,
    antibiotic varchar(200) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO antibiotic (antibioticid, antibiotic) VALUES
    (1, 'No antibiotics. Use other measures to relieve symptoms.'),
    (2, 'Determine use or limitation of antibiotics when infection occurs.'),
    (3, 'Use antibiotics if life can be prolonged.')
ON CONFLICT DO NOTHING;

-- Artificially administered nutrition
CREATE TABLE IF NOT EXISTS aanutrition (
    aanutritionid integer PRIMARY KEY,
    aanutrition varchar(200) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO aanutrition (aanutritionid, aanutrition) VALUES
    (1, 'No artificial nutrition by tube.'),
    (2, 'Defined trial period of artificial nutrition by tube.'),
    (3, 'Long-term artificial nutrition by tube.')
ON CONFLICT DO NOTHING;

-- POLSTForm.PCPIsSigner ids (-1 on a form = nothing chosen)
CREATE TABLE IF NOT EXISTS pcpissigner (
    pcpissignerid integer PRIMARY KEY,
    pcpissigner varchar(100) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO pcpissigner (pcpissignerid, pcpissigner, active) VALUES
    (1, 'Yes', true),
    (2, 'No', true),
    (3, 'Unknown', true)
ON CONFLICT DO NOTHING;

-- Signing physician's certification
CREATE TABLE IF NOT EXISTS cert (
    certid serial PRIMARY KEY,
    cert varchar(50) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO cert (certid, cert, active) VALUES
    (1, 'MD', true),
    (2, 'DO', true),
    (3, 'NP', true),
    (4, 'PA', true),
    (5, 'ND', false)
ON CONFLICT DO NOTHING;

-- Title of the health care professional who filled out the back page
CREATE TABLE IF NOT EXISTS hcptitle (
    hcptitleid serial PRIMARY KEY,
    hcptitle varchar(100) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO hcptitle (hcptitleid, hcptitle, active) VALUES
    (1, 'RN', true),
    (2, 'LPN', true),
    (3, 'Social Worker', true),
    (4, 'Chaplain', true),
    (5, 'CNA', false)
ON CONFLICT DO NOTHING;

-- Relationship of the signer to the patient; 6 needs a description (signerrelationdesc)
CREATE TABLE IF NOT EXISTS signaturerelationship (
    signaturerelationshipid integer PRIMARY KEY,
    signaturerelationship varchar(100) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO signaturerelationship (signaturerelationshipid, signaturerelationship) VALUES
    (1, 'Patient'),
    (2, 'Parent of Minor'),
    (3, 'Health Care Representative'),
    (4, 'Court-Appointed Guardian'),
    (5, 'Surrogate'),
    (6, 'Other (describe)')
ON CONFLICT DO NOTHING;

-- POLSTForm.ReceiptOfInformation ids; 7 = the "not filled out" box
CREATE TABLE IF NOT EXISTS receiptofinformation (
    roiid integer PRIMARY KEY,
    roi varchar(100) NOT NULL
);

INSERT INTO receiptofinformation (roiid, roi) VALUES
    (1, 'Patient'),
    (2, 'Health Care Representative'),
    (3, 'Parent of Minor'),
    (4, 'Court-Appointed Guardian'),
    (5, 'Surrogate'),
    (6, 'Other'),
    (7, 'Not Filled Out')
ON CONFLICT DO NOTHING;

-- Senders offered when a form is entered (Rows.Find needs proposedsenderid as primary key)
CREATE TABLE IF NOT EXISTS proposedsender (
    proposedsenderid serial PRIMARY KEY,
    name varchar(200) NOT NULL,
    address1 varchar(200),
    address2 varchar(200),
    city varchar(100),
    stateid varchar(2),
    zip varchar(10),
    fax varchar(20),
    phone varchar(20),
    ext varchar(10),
    active boolean NOT NULL DEFAULT true
);

INSERT INTO proposedsender (proposedsenderid, name, address1, address2, city, stateid, zip, fax, phone, ext, active) VALUES
    (1, 'Portland Family Clinic', '2100 NE Broadway', 'Suite 300', 'Portland', 'OR', '97232', '(503) 555-0101', '(503) 555-0100', '12', true),
    (2, 'Salem Health Medical Records', '890 Oak St SE', NULL, 'Salem', 'OR', '97301', '(503) 555-0201', '(503) 555-0200', NULL, true),
    (3, 'Eugene Senior Care', '55 W 10th Ave', NULL, 'Eugene', 'OR', '97401', '(541) 555-0301', '(541) 555-0300', NULL, false)
ON CONFLICT DO NOTHING;

-- Signing physicians offered when a form is entered (Rows.Find needs signingphysid as primary key)
CREATE TABLE IF NOT EXISTS signingphys (
    signingphysid serial PRIMARY KEY,
    signing_phys varchar(200) NOT NULL,
    signing_phys_certid integer,
    verified boolean NOT NULL DEFAULT false,
    signing_phys_licenses varchar(200),
    signing_phys_licenseexpiredate timestamp,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO signingphys (signingphysid, signing_phys, signing_phys_certid, verified, signing_phys_licenses, signing_phys_licenseexpiredate, active) VALUES
    (1, 'Jane Smith', 1, true, 'MD12345', '2027-12-31', true),
    (2, 'Robert Jones', 3, true, 'NP98765', '2026-06-30', true),
    (3, 'Alan Brown', 2, false, 'DO55555', NULL, true),
    (4, 'Helen White', 1, true, 'MD11111', '2020-01-31', false)
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS rfarchivedreason (
    rfarchivedreasonid integer PRIMARY KEY,
    rfarchivedreason varchar(200) NOT NULL,
    notesrequired boolean NOT NULL DEFAULT false,
    validform boolean NOT NULL DEFAULT false,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO rfarchivedreason (rfarchivedreasonid, rfarchivedreason, notesrequired, validform, active) VALUES
    (1, 'Replaced by a newer form', false, true, true),
    (2, 'Revoked by patient or representative', false, false, true),
    (3, 'Patient deceased', false, true, true),
    (4, 'Entered in error', true, false, true),
    (5, 'Other', true, false, true)
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS scannedformstatus (
    scannedformstatusid integer PRIMARY KEY,
    scannedformstatus varchar(50) NOT NULL
);

INSERT INTO scannedformstatus (scannedformstatusid, scannedformstatus) VALUES
    (1, 'Active (not on a form)'),
    (2, 'On a POLST form')
ON CONFLICT DO NOTHING;

-- ---------------------------------------------------------------------------------------------
-- Scanned forms and POLST forms
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS scannedform (
    scannedformid serial PRIMARY KEY,
    filename varchar(260) NOT NULL,
    contenttype varchar(100),
    contentlength integer NOT NULL DEFAULT 0,
    content bytea,
    scannedformstatusid integer NOT NULL DEFAULT 1 REFERENCES scannedformstatus (scannedformstatusid),
    uploadedby uuid,
    uploadeddate timestamp NOT NULL DEFAULT now()
);

-- Lookup-id columns hold -1 when the form leaves the question unanswered. The sender is kept in
-- the sender* columns. Archive columns (archivedreasonid = rfarchivedreason id) are NULL until the
-- form is archived.
CREATE TABLE IF NOT EXISTS polstform (
    polstformid serial PRIMARY KEY,
    participantid integer NOT NULL REFERENCES participant (participantid),
    rformstatusid integer NOT NULL REFERENCES registryformstatus (rformstatusid),
    rformversionid integer NOT NULL DEFAULT 3 REFERENCES registryformversion (rformversionid),
    scannedformid integer REFERENCES scannedform (scannedformid),
    cprid integer NOT NULL DEFAULT -1,
    medinterventionid integer NOT NULL DEFAULT -1,
    medinterventionadditionorders text,
    antibioticid integer NOT NULL DEFAULT -1,
    aanid integer NOT NULL DEFAULT -1,
    aanadditionorders text,
    additionalinformation text,
    formissigned boolean NOT NULL DEFAULT false,
    signerrelationid integer NOT NULL DEFAULT -1,
    signerrelationdesc varchar(200),
    backpagemissing boolean NOT NULL DEFAULT false,
    filledoutbyhcp boolean,
    hcpfillertitleid integer NOT NULL DEFAULT -1,
    pcpissignerid integer NOT NULL DEFAULT -1,
    signingphysname varchar(200),
    signingphyscertid integer,
    signingphyslicenses varchar(200),
    signingphyslicenseexpiredate timestamp,
    signingphysdate timestamp NOT NULL,
    signingphysverified boolean NOT NULL DEFAULT false,
    rootthernote varchar(500),
    datereceived timestamp,
    nosenderrequired boolean NOT NULL DEFAULT false,
    nosignerinfo boolean NOT NULL DEFAULT false,
    sendername varchar(200),
    senderaddress1 varchar(200),
    senderaddress2 varchar(200),
    sendercity varchar(100),
    senderstateid varchar(2),
    senderzip varchar(10),
    senderfax varchar(20),
    senderphone varchar(20),
    senderext varchar(10),
    archivedreasonid integer,
    archivedreasonnote text,
    validformwhenarchived boolean NOT NULL DEFAULT false,
    archivedby uuid,
    archiveddate timestamp,
    createdby uuid,
    createddate timestamp NOT NULL DEFAULT now(),
    modifiedby uuid,
    modifieddate timestamp,
    modifiednote text
);

CREATE INDEX IF NOT EXISTS polstform_participant_idx ON polstform (participantid);

-- Receipt of information: the ROI boxes ticked on a form (receiptofinformation ids)
CREATE TABLE IF NOT EXISTS polstform_roi (
    polstformid integer NOT NULL REFERENCES polstform (polstformid) ON DELETE CASCADE,
    roiid integer NOT NULL REFERENCES receiptofinformation (roiid),
    PRIMARY KEY (polstformid, roiid)
);

-- Change history of a form; rformstatuschangedto is NULL when the status did not change
CREATE TABLE IF NOT EXISTS polstformupdate (
    polstformupdateid serial PRIMARY KEY,
    polstformid integer NOT NULL REFERENCES polstform (polstformid) ON DELETE CASCADE,
    rformstatuschangedto integer REFERENCES registryformstatus (rformstatusid),
    updatedate timestamp NOT NULL DEFAULT now(),
    updatedby uuid,
    updatedbyname varchar(100),
    updatenotes text
);

CREATE INDEX IF NOT EXISTS polstformupdate_form_idx ON polstformupdate (polstformid);

-- ---------------------------------------------------------------------------------------------
-- Call log
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS medicunit (
    medicunitid serial PRIMARY KEY,
    alsunit varchar(100) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO medicunit (medicunitid, alsunit, active) VALUES
    (1, 'Medic 11', true),
    (2, 'Medic 23', true),
    (3, 'Medic 41', true),
    (4, 'Rescue 7', false)
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS hospital (
    hospitalid serial PRIMARY KEY,
    hospital varchar(200) NOT NULL,
    fax varchar(20),
    active boolean NOT NULL DEFAULT true
);

INSERT INTO hospital (hospitalid, hospital, fax, active) VALUES
    (1, 'OHSU Hospital', '(503) 555-1001', true),
    (2, 'Providence St. Vincent', '(503) 555-1002', true),
    (3, 'Legacy Emanuel', '(503) 555-1003', true),
    (4, 'Woodland Park Hospital', '(503) 555-1004', false)
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS callreason (
    callreasonid serial PRIMARY KEY,
    callreason varchar(200) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO callreason (callreasonid, callreason, active) VALUES
    (1, 'Patient in cardiopulmonary arrest', true),
    (2, 'Patient critically ill', true),
    (3, 'Transport decision', true),
    (4, 'Records request', false)
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS callstation (
    callstationid serial PRIMARY KEY,
    callstation varchar(100) NOT NULL,
    active boolean NOT NULL DEFAULT true
);

INSERT INTO callstation (callstationid, callstation, active) VALUES
    (1, 'Registry Call Center', true),
    (2, 'Backup Call Center', true)
ON CONFLICT DO NOTHING;

-- One search of the registry made for a caller. polstformid NULL = no form found;
-- calltakenat = callstation id.
CREATE TABLE IF NOT EXISTS callform (
    callformid serial PRIMARY KEY,
    polstformid integer,
    registryid varchar(20),
    participantfound boolean NOT NULL DEFAULT false,
    medicunitid integer,
    hospitalid integer,
    callreasonid integer,
    calltakenat integer,
    mrhconsult integer,
    requestingname varchar(200),
    edfax varchar(20),
    additionalnotes text,
    searchstartedat timestamp NOT NULL DEFAULT now(),
    searchendedat timestamp,
    callrecordedby uuid,
    calltakenby uuid
);

-- Every view of a participant's form during a call; polstformid -1 = no valid form shown
CREATE TABLE IF NOT EXISTS polstformviewlog (
    polstformviewlogid serial PRIMARY KEY,
    participantid integer NOT NULL,
    polstformid integer NOT NULL,
    callformid integer NOT NULL,
    viewdate timestamp NOT NULL DEFAULT now(),
    userid uuid NOT NULL
);

-- Every opening of a scanned form from a call form
CREATE TABLE IF NOT EXISTS scannedformviewlog (
    scannedformviewlogid serial PRIMARY KEY,
    scannedformid integer NOT NULL,
    callformid integer NOT NULL,
    polstformid integer NOT NULL,
    viewdate timestamp NOT NULL DEFAULT now(),
    userid uuid NOT NULL
);

-- ---------------------------------------------------------------------------------------------
-- ePOLST submissions
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS ep_submissionstatus (
    submissionstatusid integer PRIMARY KEY,
    submissionstatus varchar(50) NOT NULL
);

INSERT INTO ep_submissionstatus (submissionstatusid, submissionstatus) VALUES
    (1, 'Received from ePOLST'),
    (2, 'Pending'),
    (3, 'Matched'),
    (4, 'Failure')
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS ep_submissionsubstatus (
    submissionsubstatusid integer PRIMARY KEY,
    submissionsubstatus varchar(100) NOT NULL
);

INSERT INTO ep_submissionsubstatus (submissionsubstatusid, submissionsubstatus) VALUES
    (1, 'Possible matches found'),
    (2, 'No matching participant found'),
    (3, 'Matched participant, demographics differ')
ON CONFLICT DO NOTHING;

-- The person of a submission; actualparticipantid/actualregistryid are set once matched
CREATE TABLE IF NOT EXISTS ep_participant (
    eparticipantid serial PRIMARY KEY,
    submissionstatusid integer NOT NULL DEFAULT 1 REFERENCES ep_submissionstatus (submissionstatusid),
    submissionsubstatusid integer REFERENCES ep_submissionsubstatus (submissionsubstatusid),
    actualparticipantid integer REFERENCES participant (participantid),
    actualregistryid varchar(20),
    lastname varchar(100) NOT NULL,
    firstname varchar(100) NOT NULL,
    middlename varchar(100),
    birthday integer NOT NULL,
    birthmonth integer NOT NULL,
    birthyear integer NOT NULL,
    genderid varchar(1),
    address varchar(200),
    apartmentnumber varchar(50),
    city varchar(100),
    stateid varchar(2),
    zip varchar(10),
    phone varchar(20),
    email varchar(200),
    submitteddate timestamp NOT NULL DEFAULT now(),
    statusdate timestamp
);

CREATE INDEX IF NOT EXISTS ep_participant_status_idx ON ep_participant (submissionstatusid, submitteddate);

CREATE TABLE IF NOT EXISTS ep_participanterror (
    eparticipanterrorid serial PRIMARY KEY,
    eparticipantid integer NOT NULL REFERENCES ep_participant (eparticipantid) ON DELETE CASCADE,
    error text NOT NULL,
    createddate timestamp NOT NULL DEFAULT now()
);

-- The PDF of a submitted form
CREATE TABLE IF NOT EXISTS ep_scannedform (
    escannedformid serial PRIMARY KEY,
    filename varchar(260) NOT NULL,
    contenttype varchar(100) NOT NULL DEFAULT 'application/pdf',
    content bytea NOT NULL,
    uploadeddate timestamp NOT NULL DEFAULT now()
);

-- The submitted POLST form (same meaning and -1 convention as polstform's columns);
-- actualpolstformid is the registry form made from it
CREATE TABLE IF NOT EXISTS ep_registryform (
    eregistryformid serial PRIMARY KEY,
    eparticipantid integer NOT NULL REFERENCES ep_participant (eparticipantid) ON DELETE CASCADE,
    actualpolstformid integer REFERENCES polstform (polstformid),
    escannedformid integer REFERENCES ep_scannedform (escannedformid),
    rformversionid integer NOT NULL DEFAULT 3 REFERENCES registryformversion (rformversionid),
    cprid integer NOT NULL DEFAULT -1,
    medinterventionid integer NOT NULL DEFAULT -1,
    medinterventionadditionorders text,
    antibioticid integer NOT NULL DEFAULT -1,
    aanid integer NOT NULL DEFAULT -1,
    aanadditionorders text,
    additionalinformation text,
    formissigned boolean NOT NULL DEFAULT false,
    signerrelationid integer NOT NULL DEFAULT -1,
    signerrelationdesc varchar(200),
    backpagemissing boolean NOT NULL DEFAULT false,
    filledoutbyhcp boolean,
    hcpfillertitleid integer NOT NULL DEFAULT -1,
    pcpissignerid integer NOT NULL DEFAULT -1,
    signingphysname varchar(200),
    signingphyscertid integer,
    signingphyslicenses varchar(200),
    signingphyslicenseexpiredate timestamp,
    signingphysdate timestamp,
    signingphysverified boolean NOT NULL DEFAULT false,
    rootthernote varchar(500),
    datereceived timestamp
);

CREATE TABLE IF NOT EXISTS ep_registryform_roi (
    eregistryformid integer NOT NULL REFERENCES ep_registryform (eregistryformid) ON DELETE CASCADE,
    roiid integer NOT NULL REFERENCES receiptofinformation (roiid),
    PRIMARY KEY (eregistryformid, roiid)
);

-- ---------------------------------------------------------------------------------------------
-- Serial sequences continue after the seeded ids
-- ---------------------------------------------------------------------------------------------
DO $$
BEGIN
    PERFORM setval(pg_get_serial_sequence('facility', 'facilityid'), (SELECT max(facilityid) FROM facility));
    PERFORM setval(pg_get_serial_sequence('hospice', 'hospiceid'), (SELECT max(hospiceid) FROM hospice));
    PERFORM setval(pg_get_serial_sequence('cert', 'certid'), (SELECT max(certid) FROM cert));
    PERFORM setval(pg_get_serial_sequence('hcptitle', 'hcptitleid'), (SELECT max(hcptitleid) FROM hcptitle));
    PERFORM setval(pg_get_serial_sequence('proposedsender', 'proposedsenderid'), (SELECT max(proposedsenderid) FROM proposedsender));
    PERFORM setval(pg_get_serial_sequence('signingphys', 'signingphysid'), (SELECT max(signingphysid) FROM signingphys));
    PERFORM setval(pg_get_serial_sequence('medicunit', 'medicunitid'), (SELECT max(medicunitid) FROM medicunit));
    PERFORM setval(pg_get_serial_sequence('hospital', 'hospitalid'), (SELECT max(hospitalid) FROM hospital));
    PERFORM setval(pg_get_serial_sequence('callreason', 'callreasonid'), (SELECT max(callreasonid) FROM callreason));
    PERFORM setval(pg_get_serial_sequence('callstation', 'callstationid'), (SELECT max(callstationid) FROM callstation));
END
$$;
