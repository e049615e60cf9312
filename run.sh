#!/usr/bin/env bash
# Starts the stand-in server (stubs/xmla_server.py) on 127.0.0.1:${PORT:-8090} and the program; arguments go to the program.
set -e
cd "$(dirname "$0")"
[ -f src/bin/Debug/net48/QueryTool.exe ] || dotnet build src/QueryTool.csproj
python3 stubs/xmla_server.py "${PORT:-8090}" &
SERVER=$!
trap 'kill $SERVER' EXIT
mono src/bin/Debug/net48/QueryTool.exe "$@"
