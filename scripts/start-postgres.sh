#!/usr/bin/env bash
# Starts a local PostgreSQL 15 on 127.0.0.1:5432 when none answers there. It runs as the postgres
# user (initdb refuses root), keeps its data in /var/lib/postgresql/testmaker-identity and trusts
# connections from this machine only.
set -euo pipefail

bin=/usr/lib/postgresql/15/bin
data=/var/lib/postgresql/testmaker-identity

if [ ! -x "$bin/postgres" ]; then
    apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q postgresql-15
fi

if "$bin/pg_isready" -q -h 127.0.0.1 -p 5432; then
    exit 0
fi

if [ ! -f "$data/PG_VERSION" ]; then
    install -d -o postgres -g postgres "$data"
    runuser -u postgres -- "$bin/initdb" -D "$data" -U postgres --auth=trust >/dev/null
fi

runuser -u postgres -- "$bin/pg_ctl" -D "$data" -l "$data/server.log" -w \
    -o "-c listen_addresses=127.0.0.1 -p 5432 -c unix_socket_directories=/tmp" start
