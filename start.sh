#!/usr/bin/env bash
# Builds the site, then serves src/ (or $ROOT) on http://127.0.0.1:${PORT:-8080}/ until stopped.
set -e
here=$(cd "$(dirname "$0")" && pwd)
ROOT=$(cd "${ROOT:-$here/src}" && pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
dotnet build "$here/src/testEditor.csproj" -nologo -v q
tmp=$(mktemp -d)
sed -e "s|@ROOT@|$ROOT|g" -e "s|@PORT@|$PORT|g" -e "s|@FCGI_PORT@|$FCGI_PORT|g" -e "s|@TMP@|$tmp|g" \
	"$here/nginx.conf" > "$tmp/nginx.conf"
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:$ROOT /socket=tcp:127.0.0.1:$FCGI_PORT &
fcgi=$!
nginx -e "$tmp/error.log" -c "$tmp/nginx.conf" &
web=$!
trap 'kill $web $fcgi 2>/dev/null; rm -rf "$tmp"' EXIT
trap 'exit 0' INT TERM
echo "Serving $ROOT on http://127.0.0.1:$PORT/"
wait -n
