#!/usr/bin/env bash
# Builds both programs and the tests, then runs the xunit tests under Mono and Xvfb, one at a
# time, and ends with a plain "N passed, N failed" line.
set -u
cd "$(dirname "$0")/.."
dotnet build RpsObeGenerator.slnx -nologo -v quiet || exit 1
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
results="$(mktemp -d)/results.xml"
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 1600x1000x24" mono "$runner" tests/RpsObe.Tests/bin/Debug/net48/RpsObe.Tests.dll -parallel none -noshadow -xml "$results"
code=$?
if [ -f "$results" ]; then
    passed=$(grep -o 'passed="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
    failed=$(grep -o 'failed="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
    echo "${passed:-0} passed, ${failed:-0} failed"
else
    echo "0 passed, 1 failed"
    code=1
fi
exit $code
