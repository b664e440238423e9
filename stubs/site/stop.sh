#!/bin/bash
# Stops the stand-in web front end that start.sh started (nginx and mono-fastcgi-server4).
root=$(cd "$(dirname "$0")/../.." && pwd)
site=${SITE:-$root/site}
for pid in nginx.pid fastcgi.pid; do
  [ -f "$site/$pid" ] && kill "$(cat "$site/$pid")" 2>/dev/null
  rm -f "$site/$pid"
done
exit 0
