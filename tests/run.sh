#!/usr/bin/env bash
# The test command: installs what is needed, builds, starts the stand-in server and runs all tests under Xvfb.
set -e
cd "$(dirname "$0")/.."
apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb xauth python3 >/dev/null
dotnet build tests/QueryTool.Tests/QueryTool.Tests.csproj
export XDG_DATA_HOME=$(mktemp -d) QUERYTOOL_SERVER=http://127.0.0.1:18090/xmla
python3 stubs/xmla_server.py 18090 &
SERVER=$!
trap 'kill $SERVER' EXIT
sleep 1
xvfb-run -a -s "-screen 0 1280x800x24" mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/QueryTool.Tests/bin/Debug/net48/QueryTool.Tests.dll -parallel none | tee "$XDG_DATA_HOME/out.txt"
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$XDG_DATA_HOME/out.txt" | {
    read total errors failed skipped
    echo "tests: $((total - errors - failed - skipped)) passed, $((failed + errors)) failed"
    [ "$total" -gt 0 ] && [ $((failed + errors)) -eq 0 ]
}
