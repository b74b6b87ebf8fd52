#!/bin/sh
# Starts the web stand-ins (server.js: news RSS feeds, YouTube Data API and video pages, Twitter API, Google userinfo)
# at http://127.0.0.1:${WEB_PORT:-1338} unless they already answer, and waits until they do. Safe to run again.
cd "$(dirname "$0")"
PORT=${WEB_PORT:-1338}
URL=http://127.0.0.1:$PORT/health
if ! curl -sf $URL >/dev/null 2>&1; then
  nohup node server.js $PORT >web.log 2>&1 </dev/null &
  echo $! >web.pid
  i=0
  until curl -sf $URL >/dev/null 2>&1; do
    i=$((i+1)); [ $i -gt 60 ] && { tail -20 web.log; exit 1; }
    sleep 0.25
  done
fi
echo "Web stand-ins ready at http://127.0.0.1:$PORT"
