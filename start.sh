#!/bin/bash
# 启动站点：nginx 把所有请求交给 Mono 的 FastCGI 服务器，Ctrl-C 或 TERM 时全部停止。
# 外部网站由 stubs/WebStandIn 代替，它的目录是 $WEB，默认 stubs/www。
# 用法：./start.sh [站点目录]，默认是 site/；PORT 默认 8080，FASTCGI_PORT 默认 9000，WEB_PORT 默认 8081。
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
SITE="$(cd "${1:-$HERE/site}" && pwd)"
PORT="${PORT:-8080}"
FASTCGI_PORT="${FASTCGI_PORT:-9000}"
WEB_PORT="${WEB_PORT:-8081}"
WEB="${WEB:-$HERE/stubs/www}"

if [ ! -f "$SITE/App_Data/link.db" ]; then
    sqlite3 "$SITE/App_Data/link.db" < "$SITE/App_Data/link.sql"
fi

RUN="$(mktemp -d)"
chmod 755 "$RUN"
sed -e "s|{RUN}|$RUN|g" -e "s|{PORT}|$PORT|g" -e "s|{FASTCGI_PORT}|$FASTCGI_PORT|g" -e "s|{SITE}|$SITE|g" \
    "$HERE/nginx.conf" > "$RUN/nginx.conf"

mono "$HERE/stubs/WebStandIn/bin/WebStandIn.exe" "$WEB" "$WEB_PORT" &
WEB_PID=$!
http_proxy="http://127.0.0.1:$WEB_PORT" MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" &
MONO_PID=$!
nginx -c "$RUN/nginx.conf" &
NGINX_PID=$!

stop() {
    kill "$NGINX_PID" "$MONO_PID" "$WEB_PID" 2>/dev/null || true
    wait 2>/dev/null || true
    rm -rf "$RUN"
    exit 0
}
trap stop INT TERM
echo "site: http://127.0.0.1:$PORT/AutoLink.aspx"
wait -n || true
stop
