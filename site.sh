#!/usr/bin/env bash
# Starts the site on 127.0.0.1:$PORT (default 8080): fastcgi-mono-server4 on $FCGI_PORT (default PORT+1000) for
# the root application, nginx in front of it. The database is site.db in $SITE_DATA (default App_Data/), made from
# App_Data/schema.sql when missing. Stops both when it ends.
set -eu
root=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
fcgi_port=${FCGI_PORT:-$((port + 1000))}
export SITE_DATA=${SITE_DATA:-$root/App_Data}
[ -f "$SITE_DATA/site.db" ] || sqlite3 "$SITE_DATA/site.db" < "$root/App_Data/schema.sql"
run=$(mktemp -d)
sed -e "s#@RUN@#$run#g" -e "s#@PORT@#$port#g" -e "s#@FCGI_PORT@#$fcgi_port#g" -e "s#@ROOT@#$root#g" "$root/nginx.conf" > "$run/nginx.conf"
pids=
trap 'kill $pids 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/:"$root"/ /socket=tcp:127.0.0.1:"$fcgi_port" & pids="$pids $!"
nginx -e "$run/error.log" -c "$run/nginx.conf" & pids="$pids $!"
echo "site on http://127.0.0.1:$port/"
wait -n
