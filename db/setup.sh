#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when it is missing, starts it on 127.0.0.1 and creates
# the veldazo login that the tests and the example use. MariaDB stands in for SQL Server.
set -eu
if ! command -v mariadbd >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql:mysql /run/mysqld
  (mariadbd-safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 1 30); do
    if mariadb-admin ping >/dev/null 2>&1; then break; fi
    sleep 1
  done
fi
mariadb -e "CREATE USER IF NOT EXISTS 'veldazo'@'127.0.0.1' IDENTIFIED BY 'veldazo';
  GRANT ALL ON \`veldazo%\`.* TO 'veldazo'@'127.0.0.1';"
