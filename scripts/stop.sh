#!/usr/bin/env bash
# Stops the host that start.sh started (nginx and fastcgi-mono-server4); PostgreSQL keeps running.
source "$(dirname "$0")/env.sh"
[[ -f "$RUN/nginx.pid" ]] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
if [[ -f "$RUN/fastcgi.pid" ]]; then
  pid=$(cat "$RUN/fastcgi.pid")
  kill "$pid" 2>/dev/null
  for _ in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
  kill -9 "$pid" 2>/dev/null
  rm -f "$RUN/fastcgi.pid"
fi
exit 0
