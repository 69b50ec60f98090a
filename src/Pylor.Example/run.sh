#!/usr/bin/env bash
# Builds the example site and serves it on http://127.0.0.1:8080/ until stopped.
set -e
site=$(cd "$(dirname "$0")" && pwd)
dotnet build "$site/Pylor.Example.csproj"
tmp=$(mktemp -d)
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 &
fastcgi=$!
nginx -p "$site/" -c nginx.conf -g "pid $tmp/nginx.pid; error_log $tmp/error.log;" &
nginx=$!
trap 'kill $fastcgi $nginx; rm -rf "$tmp"' EXIT
trap exit INT TERM
wait
