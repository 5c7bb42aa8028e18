#!/bin/bash
# Installs what is missing, builds everything, starts the SQL stand-in, runs every test under Xvfb
# and prints "N passed, N failed".
set -eo pipefail
cd "$(dirname "$0")"
need=""
for p in mono-devel libgdiplus xvfb xauth xdotool; do dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"; done
if [ -n "$need" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends $need >/dev/null
fi
export MONO_IOMAP=all
# Mono's file dialogs open in ~/Desktop the first time and stop at an error box when it is missing
mkdir -p "$HOME/Desktop"
dotnet build RenleDorLink.slnx -v:q -nologo
rm -rf out/sqldata-test
SQL_DATA="$PWD/out/sqldata-test" stubs/SqlServer/sqlserver.sh start
trap 'stubs/SqlServer/sqlserver.sh stop' EXIT
log=$(mktemp)
set +e
xvfb-run -a dotnet test tests/Tests.csproj --no-build -nologo 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
set -e
sed -nE 's/.*Failed:\s+([0-9]+), Passed:\s+([0-9]+), Skipped:\s+([0-9]+).*/\2 passed, \1 failed, \3 skipped/p' "$log"
exit $rc
