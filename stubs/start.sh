#!/usr/bin/env bash
# Starts the stand-ins that VeldeRel talks to on this machine: PostgreSQL 15 (Debian's cluster,
# on 127.0.0.1) with the ORCA stand-in (database, user and password orca, rows from orca.sql),
# the login servlet stand-in (servlet.py, 127.0.0.1:8080) and the TCP server stand-in
# (tcpserver.py, 127.0.0.1:15123, folder /tmp/VeldeRelServer). Run again, it starts afresh: the
# servers it started before, by the process ids kept in /tmp/VeldeRel-stubs.pids, end first.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)

pg_ctlcluster 15 main stop 2>/dev/null || true
pg_ctlcluster 15 main start -- -o "-c listen_addresses=127.0.0.1"
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
SET client_min_messages = warning;
DROP DATABASE IF EXISTS orca;
DROP ROLE IF EXISTS orca;
CREATE ROLE orca LOGIN PASSWORD 'orca';
CREATE DATABASE orca OWNER orca ENCODING 'UTF8' TEMPLATE template0;
SQL
PGPASSWORD=orca psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U orca -d orca -f "$here/orca.sql"

pids=/tmp/VeldeRel-stubs.pids
if [ -f "$pids" ]; then
    while read -r pid; do
        kill "$pid" 2>/dev/null || true
        for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    done < "$pids"
fi
nohup python3 "$here/servlet.py" > /tmp/VeldeRel-servlet.log 2>&1 &
echo $! > "$pids"
nohup python3 "$here/tcpserver.py" > /tmp/VeldeRel-tcpserver.log 2>&1 &
echo $! >> "$pids"
for port in 8080 15123; do
    for _ in $(seq 50); do
        (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
        sleep 0.2
    done
done
echo "stand-ins started: PostgreSQL orca, servlet 127.0.0.1:8080, TCP server 127.0.0.1:15123"
