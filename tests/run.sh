#!/bin/bash
# The test command: builds the tests and runs them under Mono with xunit's console runner.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Talnevan.Tests.csproj -nologo -v q
# The site, on its own port over the tests' farm, for the tests that go through pages.
export PORT=${TEST_PORT:-8091} SITE=$PWD/bin/site
export SP_FARM_FILE=$SITE/farm.xml TEST_SITE_URL=http://127.0.0.1:$PORT TEST_SITE_FARM=$SITE/farm.xml
mkdir -p "$SITE"
sed -e "s#\"USER\"#\"$(id -un)\"#" -e "s#HIVE/site#$SITE#g" data/farm.xml > "$SP_FARM_FILE"
bash ../stubs/site/start.sh >/dev/null
trap 'bash ../stubs/site/stop.sh' EXIT
# The document library configuration feature puts its resources in place for 012's page
# (the URL is the site collection's in the tests' farm).
SP_HIVE=$SITE/12 mono "$SITE/12/BIN/stsadm.exe" -o activatefeature -name Talnevan.Blog.DocLibConfigurations -url http://127.0.0.1:8080 >/dev/null
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
out=$(mktemp)
status=0
# In the runner's own AppDomain: unloading a test AppDomain can hang Mono's timer thread.
(cd bin/Debug && mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" Talnevan.Tests.dll -appdomains denied "$@") | tee "$out" || status=$?
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*' "$out" | tail -1 || true)
if [ -n "$summary" ]; then
  read -r total errors failed <<<"$(echo "$summary" | grep -o '[0-9]\+' | tr '\n' ' ')"
  echo "tests: $((total - failed - errors)) passed, $((failed + errors)) failed"
fi
rm -f "$out"
exit $status
