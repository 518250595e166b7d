# Shared settings of the start, stop and test scripts (sourced).
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
WEBROOT="$ROOT/src/PolstWebApp"
RUN="$ROOT/run"
POLST_PORT=${POLST_PORT:-8080}
POLST_FCGI_PORT=${POLST_FCGI_PORT:-9000}
POLST_DB=${POLST_DB:-polst}
PG_VERSION=$(ls /usr/lib/postgresql | sort -n | tail -n 1)

pg() { su postgres -c "psql -q -v ON_ERROR_STOP=1 $*"; }

start_postgres() {
  pg_lsclusters -h | grep -q " online" || pg_ctlcluster "$PG_VERSION" main start
  for _ in $(seq 30); do su postgres -c "psql -tAc 'select 1'" >/dev/null 2>&1 && return 0; sleep 1; done
  echo "PostgreSQL did not start" >&2; return 1
}

# Creates the role, the database and the schema when they are missing.
ensure_database() {
  pg "-tAc \"select 1 from pg_roles where rolname='polst'\"" | grep -q 1 \
    || pg "-c \"create role polst login password 'polst'\""
  if ! pg "-tAc \"select 1 from pg_database where datname='$POLST_DB'\"" | grep -q 1; then
    pg "-c \"create database $POLST_DB owner polst\""
  fi
  if ! pg "-d $POLST_DB -tAc \"select to_regclass('public.users') is not null\"" | grep -q t; then
    PGPASSWORD=polst psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U polst -d "$POLST_DB" -f "$ROOT/db/schema.sql" >/dev/null
  fi
}
