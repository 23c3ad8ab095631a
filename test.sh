#!/bin/sh
# Builds everything and runs all the tests under Mono, inside a virtual X display.
set -e
cd "$(dirname "$0")"
dotnet build tests/Obvavan.Tests.csproj -nologo -v q
PACKAGES=$(dotnet nuget locals global-packages --list | sed 's/^[^/]*//')
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Obvavan.Tests.dll -parallel none "$@"
