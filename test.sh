#!/bin/sh
# Builds everything and runs all the tests under Mono, inside a virtual X display.
set -e
cd "$(dirname "$0")"
dotnet build tests/Obvavan.Tests.csproj -nologo -v q
# The runner is copied beside the tests, so that Application.StartupPath is the folder that holds
# the program's helper programs (7z.exe, htr2ois.exe), as it is for Obvavan.exe.
PACKAGES=$(dotnet nuget locals global-packages --list | sed 's/^[^/]*//')
cp "$PACKAGES"/xunit.runner.console/2.9.3/tools/net472/* tests/bin/
export MONO_IOMAP=all
# A fresh home: no registry or file-dialog settings (last folder) left from an earlier run.
HOME=$(mktemp -d) xvfb-run -a -s "-screen 0 1280x1024x24" mono tests/bin/xunit.console.exe tests/bin/Obvavan.Tests.dll -parallel none "$@"
