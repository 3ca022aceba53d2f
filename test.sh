#!/usr/bin/env bash
# Builds every part and runs the tests under Mono (see README.md).
set -euo pipefail
cd "$(dirname "$0")"
# The settings dialogs need an X display: without one, run again under Xvfb.
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1024x768x24" "$0" "$@"
fi
export MONO_IOMAP=all
dotnet build BackEnd.slnx
dotnet test tests/Tests.csproj --no-build
