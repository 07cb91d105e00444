#!/usr/bin/env bash
# Builds the program and runs the tests against a PostgreSQL of its own: starts a server on
# localhost:5432, creates the connection setting's user and database (src/App.config), loads
# db/PCmate.sql, runs `dotnet test` at the root and stops the server. Fails when any step fails.
set -euo pipefail
cd "$(dirname "$0")"

pgbin=/usr/lib/postgresql/15/bin
if [ ! -x "$pgbin/pg_ctl" ]; then
  apt-get update && apt-get install -y postgresql-15
fi

data=$(mktemp -d /tmp/pcmate-pg.XXXXXX)
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
[ "$(id -u)" = 0 ] && chown postgres "$data"
stop() { as_pg "$pgbin/pg_ctl" -D "$data/db" -m fast stop >/dev/null 2>&1 || true; rm -rf "$data"; }
trap stop EXIT

as_pg "$pgbin/initdb" -D "$data/db" -U postgres --auth-local=trust --auth-host=scram-sha-256 >/dev/null
as_pg "$pgbin/pg_ctl" -D "$data/db" -l "$data/db/server.log" -w \
  -o "-p 5432 -k $data -c listen_addresses=localhost" start >/dev/null
psql=(psql -h "$data" -p 5432 -v ON_ERROR_STOP=1 -q)
"${psql[@]}" -U postgres -d postgres \
  -c "CREATE ROLE pcmate LOGIN PASSWORD 'pcmate'" -c "CREATE DATABASE \"PCmate\" OWNER pcmate"
"${psql[@]}" -U pcmate -d PCmate -f db/PCmate.sql

dotnet build WpfPCmate.sln
dotnet test WpfPCmate.sln
