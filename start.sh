#!/bin/bash
# 启动站点：nginx 把所有请求交给 Mono 的 FastCGI 服务器，Ctrl-C 或 TERM 时两个都停止。
# 用法：./start.sh [站点目录]，默认是 site/；PORT 默认 8080，FASTCGI_PORT 默认 9000。
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
SITE="$(cd "${1:-$HERE/site}" && pwd)"
PORT="${PORT:-8080}"
FASTCGI_PORT="${FASTCGI_PORT:-9000}"

if [ ! -f "$SITE/App_Data/link.db" ]; then
    sqlite3 "$SITE/App_Data/link.db" < "$SITE/App_Data/link.sql"
fi

RUN="$(mktemp -d)"
chmod 755 "$RUN"
sed -e "s|{RUN}|$RUN|g" -e "s|{PORT}|$PORT|g" -e "s|{FASTCGI_PORT}|$FASTCGI_PORT|g" -e "s|{SITE}|$SITE|g" \
    "$HERE/nginx.conf" > "$RUN/nginx.conf"

MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" &
MONO_PID=$!
nginx -c "$RUN/nginx.conf" &
NGINX_PID=$!

stop() {
    kill "$NGINX_PID" "$MONO_PID" 2>/dev/null || true
    wait 2>/dev/null || true
    rm -rf "$RUN"
    exit 0
}
trap stop INT TERM
echo "site: http://127.0.0.1:$PORT/AutoLink.aspx"
wait -n
stop
