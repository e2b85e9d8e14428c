#!/usr/bin/env bash
# Builds the solution and runs every test under mono in a virtual X display.
set -eo pipefail
cd "$(dirname "$0")/.."
dotnet build SOLRINIX.sln -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
MONO_IOMAP=all xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/SOLRINIX.Tests/bin/Debug/net48/SOLRINIX.Tests.dll -parallel none "$@"
