#!/bin/bash
# Builds, starts the SQL stand-in, runs the Revit stand-in host (which runs the add-in from its button), stops the
# stand-in after. Arguments go to the host: [--version 2022] [--library metric-library-folder] [document path].
set -eo pipefail
cd "$(dirname "$0")/../.."
dotnet build RenleDorLink.slnx -v:q -nologo >/dev/null
stubs/SqlServer/sqlserver.sh start
trap 'stubs/SqlServer/sqlserver.sh stop' EXIT
export MONO_IOMAP=all
# the add-in's data folder (CommonApplicationData is /usr/share under Mono), which the installer makes
mkdir -p /usr/share/RenleDor/RevitAddin
host=stubs/RevitHost/bin/Debug/net48/RevitHost.exe
if [ -n "$DISPLAY" ]; then mono "$host" "$@"; else xvfb-run -a mono "$host" "$@"; fi
