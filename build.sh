#!/bin/bash
# Builds the solution and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Dalronia.slnx -nologo -v q -clp:NoSummary -c Release
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
rc=0
# the Workstation's test shows its main window: without a display it runs under a virtual one
display=()
if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then display=(xvfb-run -a); fi
"${display[@]}" mono "$runner" Tests/bin/Release/net48/Dalronia.Tests.dll -noshadow | tee .test-output || rc=$?
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/echo "$((\1-\3-\4)) passed, $((\2+\3)) failed, \4 skipped"/p' .test-output | tail -1 | bash
rm -f .test-output
exit $rc
