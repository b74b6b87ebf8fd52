#!/bin/sh
# Stops the Parse Server and the PostgreSQL cluster started by start.sh.
cd "$(dirname "$0")"
HERE=$(pwd)
[ -f data/parse-server.pid ] && kill "$(cat data/parse-server.pid)" 2>/dev/null; rm -f data/parse-server.pid
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
PGDATA=$HERE/data/pg
if [ "$(id -u)" = 0 ]; then
  runuser -u postgres -- test -x "$HERE/data" || PGDATA=/var/lib/postgresql/parse-local
  runuser -u postgres -- "$PGBIN/pg_ctl" -D "$PGDATA" stop
else
  "$PGBIN/pg_ctl" -D "$PGDATA" stop
fi
