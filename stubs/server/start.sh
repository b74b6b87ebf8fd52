#!/bin/sh
# Starts the local backend: PostgreSQL (private cluster in data/pg) and Parse Server at
# http://127.0.0.1:1337/parse with the app id and .NET key of the "sashido" entry of DbApps.cs,
# then loads the seed data (seed/*.json, sounds/*) idempotently. Safe to run again.
set -e
cd "$(dirname "$0")"
HERE=$(pwd)
PGPORT=5433
MASTER_KEY=$(node -p 'require("./config.json").masterKey')
URL=http://127.0.0.1:1337/parse
up() { node -e "fetch('$URL/health').then(r => process.exit(r.ok ? 0 : 1), () => process.exit(1))"; }

if ! ls -d /usr/lib/postgresql/*/bin >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
[ -d node_modules/parse-server ] || npm ci --no-audit --no-fund

# run PostgreSQL tools as the postgres user when started as root
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

if ! up; then  # a Parse Server that already answers is used as it is
mkdir -p data
PGDATA=$HERE/data/pg
# as root the cluster belongs to the postgres user, who may not reach this folder
if [ "$(id -u)" = 0 ] && ! runuser -u postgres -- test -x "$HERE/data"; then
  PGDATA=/var/lib/postgresql/parse-local
fi
if [ ! -f "$PGDATA/PG_VERSION" ]; then
  mkdir -p "$PGDATA"
  if [ "$(id -u)" = 0 ]; then chown postgres:postgres "$PGDATA"; fi
  as_pg "$PGBIN/initdb" -D "$PGDATA" -U postgres --auth=trust -E UTF8 >"$HERE/data/initdb.log"
fi
if ! as_pg "$PGBIN/pg_ctl" -D "$PGDATA" status >/dev/null 2>&1; then
  as_pg "$PGBIN/pg_ctl" -D "$PGDATA" -l "$PGDATA/server.log" -w \
    -o "-p $PGPORT -k /tmp -c listen_addresses=127.0.0.1" start
fi
if ! as_pg "$PGBIN/psql" -h 127.0.0.1 -p $PGPORT -U postgres -tAc "select 1 from pg_database where datname='parse'" | grep -q 1; then
  as_pg "$PGBIN/createdb" -h 127.0.0.1 -p $PGPORT -U postgres parse
fi

if ! up; then
  mkdir -p data/files
  (cd data && exec nohup "$HERE/node_modules/.bin/parse-server" "$HERE/config.json") \
    >"$HERE/data/parse-server.log" 2>&1 </dev/null &
  echo $! >"$HERE/data/parse-server.pid"
  i=0
  until up; do
    i=$((i+1)); [ $i -gt 120 ] && { tail -20 data/parse-server.log; exit 1; }
    sleep 0.5
  done
fi
fi

node seed.js $URL "$MASTER_KEY"
sh "$HERE/web/start-web.sh"
echo "Parse Server ready at $URL"
