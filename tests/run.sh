#!/bin/bash
# The test command: builds the tests and runs them under Mono with xunit's console runner.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Talnevan.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
out=$(mktemp)
status=0
(cd bin/Debug && mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" Talnevan.Tests.dll "$@") | tee "$out" || status=$?
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*' "$out" | tail -1 || true)
if [ -n "$summary" ]; then
  read -r total errors failed <<<"$(echo "$summary" | grep -o '[0-9]\+' | tr '\n' ' ')"
  echo "tests: $((total - failed - errors)) passed, $((failed + errors)) failed"
fi
rm -f "$out"
exit $status
