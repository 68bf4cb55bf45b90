#!/usr/bin/env bash
# Installs and starts what the tests need (scripts/setup.sh), builds (with the example), and runs the tests under Xvfb.
set -eu
cd "$(dirname "$0")/.."
bash scripts/setup.sh
export MONO_IOMAP=all
dotnet build src/ProessImg -nologo -v q
dotnet build examples/OpenScreen -nologo -v q
xvfb-run -a dotnet test tests/UpDateImg.Tests -nologo
