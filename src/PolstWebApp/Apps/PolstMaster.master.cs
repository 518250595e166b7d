/*
 * Master page that gives content pages the shared header text, the sign-in timeout in milliseconds
 * and a RadMenu built by role. Page_Load sets the timeout and clears the "(Dev)" header marker in
 * production. Content pages can switch navigation off through EnableMenu, which is kept in view
 * state. Page_PreRender builds the menu through BuildAdminMenu on the first request, and rebuilds
 * it whenever that flag no longer matches the menu's enabled state. BuildAdminMenu then applies
 * the flag to both the menu and the login panel.
 */
using System; 
using System.Data.SqlClient; 
using System.Web;
using Telerik.Web.UI; 
using System.Configuration; 
 
namespace PolstWebApp.Apps
{ 
    public partial class PolstMaster : System.Web.UI.MasterPage  
    { 
        /// <summary>
        /// Forms authentication timeout in milliseconds, set in Page_Load; a 20-minute timeout is
        /// 1200 seconds, giving 1,200,000.
        /// </summary>
        public double _AuthenticationTimeout;

        /// <summary>
        /// Header suffix that stays "(Dev)" unless Page_Load finds the production setting.
        /// </summary>
        public string _strHeader = "(Dev)";

        /// <summary>
        /// Whether menu navigation is allowed; ViewState keeps a value set by a content page across
        /// postbacks, and it reads as true until something sets it.
        /// </summary>
        public bool EnableMenu
        {
            get
            {
                if (ViewState["enableMenu"] == null)
                {
                    // Storing the default means later reads, and the comparison in Page_PreRender,
                    // see a real stored value.
                    ViewState["enableMenu"] = true;
                }

                // The stored bool round-trips through ToString as "True" or "False", which
                // bool.Parse accepts.
                return bool.Parse(ViewState["enableMenu"].ToString());
            }
            set { ViewState["enableMenu"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            _AuthenticationTimeout = System.Web.Security.FormsAuthentication.Timeout.TotalSeconds * 1000;

            //if we are in a production environment do not display Dev on the header
            //this identifies where the build is applicable with a corresponding database.
            if (ConfigurationManager.AppSettings["Environment"].ToLower() == "production")
            {
                // ToLower makes the match case-insensitive, so "Production" also clears the
                // marker; the Environment setting has to exist, since a missing key makes ToLower
                // throw.
                _strHeader = string.Empty;
            }
            

        }

        ///<summary>
        ///this method basically will build the menu based on the users logging in. 
        ///the admin will be able to access more links on the menu as opposed to unprivileged users.
        ///Parameters:
        ///      Enabled: from the property, this determines if we allow users access via navigation through the menu.
        ///</summary>
        private void BuildAdminMenu(bool Enabled)
        {
            //always clear the menu before building
            RadMenu1.Items.Clear();

            // Accounts outside "User" get Scanned Forms, Registrants and POLST Forms, and "User"
            // accounts get only Search Registrants; every account gets Call Log and Reports.
            // "Admin" adds Manage Lists, Users and Mass Archive, and since that check stands
            // apart, an account in both User and Admin gets the admin items too.
            RadMenuItem m = null;
            
            if (!HttpContext.Current.User.IsInRole("User")){
                m = new RadMenuItem("Scanned Forms");
                // With navigation off, top-level items get no NavigateUrl, and the whole menu is
                // disabled at the end.
                if (EnableMenu)
                {
                    m.NavigateUrl = "~/apps/forms/ScannedForms.aspx";
                }

                RadMenu1.Items.Add(m);
                m.GroupSettings.Flow = ItemFlow.Horizontal;
            }

            RadMenuItem mSub = null; //holds the submenus

            //additional links specific to an admin
            if (HttpContext.Current.User.IsInRole("User") == false)
            {


                m = new RadMenuItem("Registrants");
                // Unlike the other top-level items, Registrants links to the search page whether
                // or not EnableMenu is set.
                m.NavigateUrl = "~/apps/Search/SearchRegistrants.aspx";
                m.GroupSettings.Flow = ItemFlow.Vertical;
                RadMenu1.Items.Add(m);

                // Submenu items get their URL from the constructor, so EnableMenu does not remove
                // their links.
                mSub = new RadMenuItem("Administration", "~/apps/Registrants.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("New", "~/Apps/forms/NewRegistrant.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                m = new RadMenuItem("POLST Forms");
                if (EnableMenu)
                {
                    m.NavigateUrl = "~/apps/POLSTForms.aspx";
                }
                RadMenu1.Items.Add(m);
               

            }
            else
            {

                //show less tabs so they cannot visit the adminismtration area
                m = new RadMenuItem("Search Registrants");
                if (EnableMenu)
                {
                    m.NavigateUrl = "~/apps/Search/SearchRegistrants.aspx";
                }
                m.GroupSettings.Flow = ItemFlow.Vertical;
                RadMenu1.Items.Add(m);
            }

            m = new RadMenuItem("Call Log");
            if (EnableMenu)
            {
                m.NavigateUrl = "~/Apps/Search/CallForms.aspx";
            }
            m.GroupSettings.Flow = ItemFlow.Vertical;
            RadMenu1.Items.Add(m);


            // Reports is added for every role: "User" accounts see only Search History By User,
            // and other accounts see all seven entries.
            m = new RadMenuItem("Reports");
            m.GroupSettings.Flow = ItemFlow.Vertical;
            if (!HttpContext.Current.User.IsInRole("User"))
            {
            mSub = new RadMenuItem("Archived Registrants", "~/Apps/Reports/ArchivedRegistrants.aspx");
            mSub.SkinID = "Web20";
            m.Items.Add(mSub);

           

            mSub = new RadMenuItem("POLST Forms Entered By User", "~/Apps/Reports/FormsEnteredByUser.aspx");
            mSub.SkinID = "Web20";
            m.Items.Add(mSub);


            mSub = new RadMenuItem("POLST Forms Updated By User", "~/Apps/Reports/FormsUpdatedByUser.aspx");
            mSub.SkinID = "Web20";
            m.Items.Add(mSub);

            mSub = new RadMenuItem("Registrants by Status", "~/Apps/Reports/RegistrantByStatus.aspx");
            mSub.SkinID = "Web20";
            m.Items.Add(mSub);

            

            mSub = new RadMenuItem("Registrants Updated by User", "~/Apps/Reports/ParticipantsUpdatedByUser.aspx");
            mSub.SkinID = "Web20";
            m.Items.Add(mSub);

           
            mSub = new RadMenuItem("Scanned Forms Uploaded By User", "~/Apps/Reports/FormsUploadedByUser.aspx");
            mSub.SkinID = "Web20";
            m.Items.Add(mSub);
            
            }

            mSub = new RadMenuItem("Search History By User", "~/Apps/Reports/SearchHistoryByUser.aspx");
            mSub.SkinID = "Web20";
            m.Items.Add(mSub);


            RadMenu1.Items.Add(m);


            if (HttpContext.Current.User.IsInRole("Admin"))
            {
                // Twelve list-maintenance pages, grouped by the form each list feeds.
                m = new RadMenuItem("Manage Lists");
                m.GroupSettings.Flow = ItemFlow.Vertical;
                RadMenu1.Items.Add(m);

                mSub = new RadMenuItem("Call Form: Hospice", "~/Apps/Lists/Hospice.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("Call Form: Hospitals", "~/Apps/Lists/Hospital.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("Call Form: Medic Unit", "~/Apps/Lists/MedicUnit.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("Call Form: Reason not found", "~/Apps/Lists/NotFoundReason.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("Call Form: Reason for Request", "~/Apps/Lists/RequestReason.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("Registrant: Facility of Residence", "~/Apps/Lists/Facility.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("POLST Form: Signing Phys Cert", "~/Apps/Lists/Cert.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("POLST Form: HCP Title", "~/Apps/Lists/HCPTitle.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("POLST Form: PCP Name", "~/Apps/Lists/PCP.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("POLST Form: Senders", "~/Apps/Lists/ProposedSender.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("POLST Form: Signature Relationship", "~/Apps/Lists/SignatureRelationship.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                mSub = new RadMenuItem("POLST Form: Verified Signers", "~/Apps/Lists/VerifiedSigners.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);

                // Users links to the user list only when navigation is enabled, but always offers
                // a New submenu for creating an account.
                m = new RadMenuItem("Users");
                if (EnableMenu)
                {
                    m.NavigateUrl = "~/apps/Users/Users.aspx";
                }
                m.GroupSettings.Flow = ItemFlow.Vertical;
                mSub = new RadMenuItem("New", "~/apps/Users/ManageUser.aspx");
                mSub.SkinID = "Web20";
                m.Items.Add(mSub);
                RadMenu1.Items.Add(m);


                m = new RadMenuItem("Mass Archive");
                if (EnableMenu)
                {
                    m.NavigateUrl = "~/Apps/Archive/AutoArchive.aspx";
                }
                m.GroupSettings.Flow = ItemFlow.Vertical;
                RadMenu1.Items.Add(m);
            }

            // The menu and the login panel follow the same flag, so disabling navigation also
            // disables the login view; RadMenu1.Enabled is what Page_PreRender compares against on
            // later requests.
            RadMenu1.Enabled = Enabled;

            if (Enabled == false)
            {
                pnlLoginView.Enabled = false;
            } else {
                pnlLoginView.Enabled = true;
            }

        }

        /// <summary>
        /// Runs after the content page's load and control events, so an EnableMenu change made
        /// there shows in the same response. For example, a content page setting EnableMenu to
        /// false while RadMenu1 is enabled causes a rebuild that disables it; otherwise a postback
        /// leaves the menu as it is.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            //build the menu on the initial page load or when its enabled state has changed
            if ((!IsPostBack)||
                EnableMenu != RadMenu1.Enabled)

            {
                BuildAdminMenu(EnableMenu);
            }
        }



    } 
} 
