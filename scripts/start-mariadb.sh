#!/usr/bin/env bash
# Installs Debian's mariadb-server where it is missing, starts it on this machine and creates the
# database user that the tests and the example connect as (the default of DATALAYER_CONNECTION_STRING).
# Running it again is harmless.
set -euo pipefail
SUDO=""
[ "$(id -u)" -eq 0 ] || SUDO="sudo"

if [ ! -x /usr/sbin/mariadbd ]; then
    $SUDO apt-get update
    $SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! $SUDO mariadb-admin ping --silent >/dev/null 2>&1; then
    $SUDO service mariadb start
fi
for _ in $(seq 30); do
    $SUDO mariadb-admin ping --silent >/dev/null 2>&1 && break
    sleep 1
done

$SUDO mariadb -e "CREATE USER IF NOT EXISTS 'datalayer'@'localhost' IDENTIFIED BY 'datalayer';
GRANT ALL PRIVILEGES ON *.* TO 'datalayer'@'localhost'; FLUSH PRIVILEGES;"
