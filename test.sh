#!/usr/bin/env bash
# Builds every part and runs the tests under Mono (see README.md).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build BackEnd.slnx
dotnet test tests/Tests.csproj --no-build
