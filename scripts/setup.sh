#!/usr/bin/env bash
# Installs what the project needs, starts MariaDB and Redis, and creates the database, its user
# and its tables from src/UpDateImg/schema.sql.
set -eu
cd "$(dirname "$0")/.."
pkgs="mono-devel libmono-system-windows-forms4.0-cil libmono-system-web-extensions4.0-cil libgdiplus xvfb mariadb-server redis-server python3-pyftpdlib"
missing=""
for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
# The SQL was written for a server whose table names and aliases ignore case (b.id for alias B).
cnf=/etc/mysql/mariadb.conf.d/90-updateimg.cnf
if [ ! -f $cnf ]; then
  printf '[mysqld]\nlower_case_table_names=1\n' > $cnf
  mysqladmin shutdown >/dev/null 2>&1 || true
  for i in $(seq 1 30); do mysqladmin ping >/dev/null 2>&1 || break; sleep 1; done
fi
if ! mysqladmin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 1 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
redis-cli ping >/dev/null 2>&1 || redis-server --daemonize yes --dir /tmp >/dev/null
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS updateimg CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'updateimg'@'localhost' IDENTIFIED BY 'updateimg';
CREATE USER IF NOT EXISTS 'updateimg'@'127.0.0.1' IDENTIFIED BY 'updateimg';
GRANT ALL ON updateimg.* TO 'updateimg'@'localhost';
GRANT ALL ON updateimg.* TO 'updateimg'@'127.0.0.1';
SQL
if [ -f src/UpDateImg/schema.sql ]; then mysql updateimg < src/UpDateImg/schema.sql; fi
