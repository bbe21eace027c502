#!/bin/bash
# Stand-in for FileMaker's server: starts PostgreSQL the Debian way and makes the role and the
# database that the gateway's callers use (user brimetra, password brimetra, database brimetra).
set -e
pg_ctlcluster "$(ls /etc/postgresql | sort -V | tail -n 1)" main start || true
su postgres -c "psql -qc \"CREATE ROLE brimetra LOGIN PASSWORD 'brimetra'\"" || true
su postgres -c "createdb -O brimetra brimetra" || true
