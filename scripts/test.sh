#!/usr/bin/env bash
# The test command: builds, makes a fresh database for the run, starts the host, runs the tests
# (dotnet test runs the net48 tests under Mono) and stops what it started.
set -uo pipefail
source "$(dirname "$0")/env.sh"
set -e
dotnet build "$ROOT/PolstWebApp.sln" -nologo -v q -clp:ErrorsOnly
start_postgres
pg "-c \"drop database if exists $POLST_DB with (force)\""
POLST_NO_BUILD=1 "$ROOT/scripts/start.sh"
set +e
dotnet test "$ROOT/tests/PolstWebApp.Tests/PolstWebApp.Tests.csproj" --no-build -nologo --logger "console;verbosity=normal" "$@" 2>&1 | tee "$RUN/test.log"
status=${PIPESTATUS[0]}
"$ROOT/scripts/stop.sh"
passed=$(grep -cE '^\s+Passed ' "$RUN/test.log")
failed=$(grep -cE '^\s+Failed ' "$RUN/test.log")
echo "$passed passed, $failed failed"
exit "$status"
