#!/usr/bin/env bash
# Installs PostgreSQL (and poppler-utils for the tests) if absent, starts it and recreates the database dmeo040225 from schema.sql.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v pg_ctlcluster >/dev/null || ! command -v pdftotext >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql poppler-utils
fi
[ -n "$(pg_lsclusters -h)" ] || pg_createcluster "$(ls /usr/lib/postgresql | tail -n 1)" main
cluster=$(pg_lsclusters -h | head -n 1)
pg_ctlcluster $(echo "$cluster" | cut -d' ' -f1,2) start >/dev/null 2>&1 || true
as_postgres() { runuser -u postgres -- "$@"; }
export PGOPTIONS='-c client_min_messages=warning'
as_postgres psql -q -v ON_ERROR_STOP=1 <<'SQL'
DROP DATABASE IF EXISTS dmeo040225 WITH (FORCE);
DROP ROLE IF EXISTS dmeo040225;
CREATE ROLE dmeo040225 LOGIN PASSWORD 'dmeo040225';
CREATE DATABASE dmeo040225 OWNER dmeo040225;
SQL
PGPASSWORD=dmeo040225 psql -q -v ON_ERROR_STOP=1 -h localhost -U dmeo040225 -d dmeo040225 \
    -v photo="$PWD/photo.png" -f schema.sql
