#!/bin/bash
# 构建全部，在站点的新副本和新数据库上启动站点，运行测试，然后停止站点。
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
cd "$HERE"
dotnet build LinkSystem.csproj
dotnet build stubs/WebStandIn/WebStandIn.csproj

WORK="$(mktemp -d)"
cp -r site "$WORK/site"
rm -f "$WORK/site/App_Data/link.db" "$WORK/site/css.css"
export PORT=8090 FASTCGI_PORT=9010 WEB_PORT=8091 WEB="$HERE/tests/www"
./start.sh "$WORK/site" > "$WORK/site.log" 2>&1 &
SITE_PID=$!
trap 'kill $SITE_PID 2>/dev/null; wait $SITE_PID 2>/dev/null; rm -rf "$WORK"' EXIT

for i in $(seq 60); do
    curl -sf -o /dev/null "http://127.0.0.1:$PORT/AutoLink.aspx" && break
    sleep 1
done
SITE_URL="http://127.0.0.1:$PORT/" dotnet test tests/LinkSystem.Tests.csproj || { cat "$WORK/site.log"; exit 1; }
