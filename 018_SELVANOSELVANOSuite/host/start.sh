#!/bin/bash
# Starts 018's web application: fastcgi-mono-server4 on a unix socket, behind nginx on 127.0.0.1:PORT.
# Usage: start.sh [PORT (8080)] [application folder (this script's parent: web.config, Global.asax, *.svc, bin/)]
# Runs until stopped (Ctrl+C or SIGTERM), then stops both servers and removes its run folder.
port=${1:-8080}
app=$(cd "${2:-$(dirname "$0")/..}" && pwd)
run=$(mktemp -d /tmp/quavefen.XXXXXX)
sed -e "s|@PORT@|$port|g" -e "s|@APP@|$app|g" -e "s|@RUN@|$run|g" "$(dirname "$0")/nginx.conf" > "$run/nginx.conf"
stop() { trap - EXIT INT TERM; kill $fcgi $nginx 2>/dev/null; wait 2>/dev/null; rm -rf "$run"; exit 0; }
trap stop EXIT INT TERM
# 019's executevbscript runs cscript from PATH: the stand-in in stubs/cscript
PATH="$(cd "$(dirname "$0")/../../stubs/cscript" && pwd):$PATH"
# the application reads its template folders relative to its own folder
cd "$app"
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$app" /socket=unix:"$run/fcgi.sock" > "$run/fastcgi.log" 2>&1 &
fcgi=$!
# nginx's workers must reach the socket, which only its owner may open
nginx -c "$run/nginx.conf" -p "$run" -e "$run/nginx-error.log" -g "user $(id -un);" &
nginx=$!
echo "018 QuaveFen: http://127.0.0.1:$port/ (fastcgi-mono-server4 $fcgi, nginx $nginx, logs in $run)"
wait
