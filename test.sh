#!/usr/bin/env bash
# Builds every part and runs the tests under Mono (see README.md).
set -euo pipefail
cd "$(dirname "$0")"
# The settings dialogs need an X display: without one, run again under Xvfb.
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1024x768x24" "$0" "$@"
fi
export MONO_IOMAP=all
# MariaDB for the database tests: started when it isn't running, with the tests' user (README).
SUDO=""
[ "$(id -u)" = 0 ] || SUDO=sudo
if ! $SUDO mysqladmin ping --silent >/dev/null 2>&1; then
  $SUDO service mariadb start >/dev/null
fi
$SUDO mysql -uroot -e "CREATE USER IF NOT EXISTS 'backend'@'127.0.0.1' IDENTIFIED BY 'backend';
  CREATE USER IF NOT EXISTS 'backend'@'localhost' IDENTIFIED BY 'backend';
  GRANT ALL PRIVILEGES ON *.* TO 'backend'@'127.0.0.1'; GRANT ALL PRIVILEGES ON *.* TO 'backend'@'localhost';"
dotnet build BackEnd.slnx
dotnet test tests/Tests.csproj --no-build
