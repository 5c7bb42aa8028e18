#!/bin/bash
# Builds, starts the SQL stand-in (the section databases), runs the section mapping tool, stops the stand-in after.
set -eo pipefail
cd "$(dirname "$0")/.."
dotnet build RenleDorLink.slnx -v:q -nologo >/dev/null
stubs/SqlServer/sqlserver.sh start
trap 'stubs/SqlServer/sqlserver.sh stop' EXIT
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then mono TalvaTo/bin/Debug/net48/TalvaTo.exe; else xvfb-run -a mono TalvaTo/bin/Debug/net48/TalvaTo.exe; fi
