#!/usr/bin/env bash
# Installs PostgreSQL when missing, starts it and (re)creates the database.
set -e
sql="$(cd "$(dirname "$0")" && pwd)/SecurityManager.sql"
cd /
if ! command -v pg_lsclusters > /dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
service postgresql start
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\" \
    -c 'DROP DATABASE IF EXISTS securitymanager WITH (FORCE)' -c 'CREATE DATABASE securitymanager'"
su postgres -c "psql -q -v ON_ERROR_STOP=1 -d securitymanager" < "$sql"
