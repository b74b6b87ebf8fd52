#!/bin/sh
# Stops the Parse Server and the PostgreSQL cluster started by start.sh.
cd "$(dirname "$0")"
[ -f data/parse-server.pid ] && kill "$(cat data/parse-server.pid)" 2>/dev/null; rm -f data/parse-server.pid
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$PGBIN/pg_ctl" -D "$(pwd)/data/pg" stop; else "$PGBIN/pg_ctl" -D data/pg stop; fi
