#!/bin/bash
# Stops the web server of the instance on BRINOVEL_PORT (8080) that start.sh started.
cd "$(dirname "$0")"
run=.run/${BRINOVEL_PORT:-8080}
[ -f "$run/nginx.pid" ] && nginx -c "$PWD/$run/nginx.conf" -s stop 2>/dev/null
[ -f "$run/fastcgi.pid" ] && kill "$(cat "$run/fastcgi.pid")" 2>/dev/null
rm -f "$run/nginx.pid" "$run/fastcgi.pid"
exit 0
