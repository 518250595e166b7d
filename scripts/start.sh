#!/usr/bin/env bash
# Builds the program, starts PostgreSQL (creating the role, database and schema when missing),
# then the host: fastcgi-mono-server4 behind nginx on http://127.0.0.1:$POLST_PORT (8080).
set -euo pipefail
source "$(dirname "$0")/env.sh"
mkdir -p "$RUN" /tmp/polst-mail
"$ROOT/scripts/stop.sh" >/dev/null 2>&1 || true

if [[ "${POLST_NO_BUILD:-}" != 1 ]]; then
  dotnet build "$ROOT/PolstWebApp.sln" -nologo -v q -clp:ErrorsOnly
fi
start_postgres
ensure_database

sed -e "s#@PORT@#$POLST_PORT#g" -e "s#@FCGI@#$POLST_FCGI_PORT#g" -e "s#@RUN@#$RUN#g" -e "s#@WEBROOT@#$WEBROOT#g" \
  "$ROOT/scripts/nginx.conf" > "$RUN/nginx.conf"
MONO_ENV_OPTIONS= nohup fastcgi-mono-server4 "/applications=/:$WEBROOT/" "/socket=tcp:127.0.0.1:$POLST_FCGI_PORT" \
  > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf" -p "$RUN"

for _ in $(seq 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$POLST_PORT/Login.aspx" || true)
  if [[ "$code" == 200 ]]; then echo "POLST registry running at http://127.0.0.1:$POLST_PORT/"; exit 0; fi
  sleep 1
done
echo "The host did not answer; see $RUN/fastcgi.log and $RUN/nginx-error.log" >&2
exit 1
