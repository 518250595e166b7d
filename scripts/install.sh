#!/usr/bin/env bash
# Installs the Debian packages the program runs on: Mono with its FastCGI server, nginx, PostgreSQL.
# The .NET SDK (dotnet) builds the code; it must already be on the machine.
set -euo pipefail
need=()
for p in mono-complete mono-fastcgi-server4 nginx-light postgresql postgresql-client curl; do
  dpkg -s "$p" >/dev/null 2>&1 || need+=("$p")
done
if ((${#need[@]})); then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -q
  apt-get install -y -q --no-install-recommends "${need[@]}"
fi
