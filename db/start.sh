#!/usr/bin/env bash
# Starts the attendance database: PostgreSQL stands in for the Access or network database.
# Installs and starts PostgreSQL where missing, sets the password of the default connection string,
# creates database attend where missing and loads db/schema.sql.
set -e
cd "$(dirname "$0")"
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
service postgresql start
sql() { su postgres -c "psql -qtA -v ON_ERROR_STOP=1 $*"; }
sql "-c \"alter user postgres password 'postgres'\""
sql "-c \"select 1 from pg_database where datname = 'attend'\"" | grep -q 1 || sql "-c \"create database attend encoding 'UTF8' template template0\""
sql -d attend < schema.sql
