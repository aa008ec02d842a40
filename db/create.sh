#!/bin/bash
# Creates the service's login RENLERIO/renlerio and (re-)creates both databases, owned by it, from
# clinical.sql and patients.sql on the local Firebird 3 server (start it with db/start-firebird.sh).
# Run as root. Existing databases are dropped first (open connections are forced off), so every run
# starts from a clean schema.
set -e
cd "$(dirname "$0")"
DATA=/var/lib/firebird/3.0/data
. /etc/firebird/3.0/SYSDBA.password   # sets ISC_PASSWORD
SYSDBA=(-user SYSDBA -password "$ISC_PASSWORD")
run() { isql-fb -q -b -ch UTF8 "$@"; }

# The login, and its right to create databases (user statements need a connection, hence the scratch database).
[ ! -e $DATA/renlerio_setup.fdb ] || echo 'DROP DATABASE;' | run "${SYSDBA[@]}" localhost:$DATA/renlerio_setup.fdb
run "${SYSDBA[@]}" <<EOF
CREATE DATABASE 'localhost:$DATA/renlerio_setup.fdb';
CREATE OR ALTER USER RENLERIO PASSWORD 'renlerio';
GRANT CREATE DATABASE TO USER RENLERIO;
COMMIT;
DROP DATABASE;
EOF

for db in clinical patients; do
  f=$DATA/renlerio_$db.fdb
  if [ -e "$f" ]; then
    gfix -shut single -force 0 "${SYSDBA[@]}" "localhost:$f" || true
    echo 'DROP DATABASE;' | run "${SYSDBA[@]}" "localhost:$f"
  fi
  { echo "CREATE DATABASE 'localhost:$f' USER 'RENLERIO' PASSWORD 'renlerio' PAGE_SIZE 8192 DEFAULT CHARACTER SET UTF8;"
    cat $db.sql; } | run
  echo "created $f"
done
