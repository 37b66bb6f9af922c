#!/usr/bin/env bash
# Builds everything and runs the xunit tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
export EVVAVO_DATA_PATH="$(mktemp -d)"
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
log="$(mktemp)"
status=0
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/Tests.dll -noappdomain "$@" | tee "$log" || status=$?
total=$(grep -oP 'Total: \K[0-9]+' "$log" | tail -1)
failed=$(grep -oP 'Failed: \K[0-9]+' "$log" | tail -1)
errors=$(grep -oP 'Errors: \K[0-9]+' "$log" | tail -1)
echo "tests: $((total - failed - errors)) passed, $((failed + errors)) failed"
exit $status
