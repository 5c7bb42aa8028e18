#!/bin/bash
# Stands in for SQL Server (LocalDB): starts or stops the stand-in server in the background.
#   sqlserver.sh start   builds it if needed, runs it on 127.0.0.1:${SQL_PORT:-14330} with its data in
#                        ${SQL_DATA:-out/sqldata} and the schema scripts of TalvaTo/sql, waits until
#                        it answers (a server already answering on the port is left as it is)
#   sqlserver.sh stop    stops the one that start began
set -e
here="$(cd "$(dirname "$0")" && pwd)"
repo="$(cd "$here/../.." && pwd)"
port="${SQL_PORT:-14330}"
data="${SQL_DATA:-$repo/out/sqldata}"
run="$repo/out/sqlserver"
dll="$here/bin/Release/net10.0/SqlServer.dll"

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }

case "$1" in
  start)
    if answers; then echo "SQL stand-in: port $port already answers"; exit 0; fi
    mkdir -p "$run" "$data"
    if [ ! -f "$dll" ] || [ -n "$(find "$here" \( -name '*.cs' -o -name '*.csproj' \) -newer "$dll" -not -path '*/obj/*')" ]; then
      dotnet build "$here/SqlServer.csproj" -c Release -v:q -nologo >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }
    fi
    nohup dotnet "$dll" "$port" "$data" "$repo/TalvaTo/sql" >"$run/server.log" 2>&1 &
    echo $! >"$run/pid"
    for _ in $(seq 1 100); do
      if answers; then echo "SQL stand-in: 127.0.0.1:$port"; exit 0; fi
      kill -0 "$(cat "$run/pid")" 2>/dev/null || break
      sleep 0.2
    done
    cat "$run/server.log"; echo "SQL stand-in did not start" >&2; exit 1
    ;;
  stop)
    if [ -f "$run/pid" ]; then
      pid="$(cat "$run/pid")"
      kill "$pid" 2>/dev/null || true
      for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
      rm -f "$run/pid"
    fi
    ;;
  *)
    echo "usage: $0 start|stop" >&2; exit 2
    ;;
esac
