#!/usr/bin/env bash
# Builds the page and serves it at http://127.0.0.1:8080/Default.aspx: Mono's FastCGI server on
# 127.0.0.1:9000 behind nginx on 127.0.0.1:8080. Ctrl-C or TERM stops both.
set -eu
cd "$(dirname "$0")"
dotnet build src -nologo -v q
mkdir -p obj/nginx
fastcgi-mono-server4 /applications=/:"$PWD/src/" /socket=tcp:127.0.0.1:9000 &
fcgi=$!
nginx -p "$PWD/" -c nginx.conf -g 'daemon off;' &
web=$!
trap 'kill $fcgi $web 2>/dev/null' EXIT
trap 'exit 0' TERM INT
wait -n
