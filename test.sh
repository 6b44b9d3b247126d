#!/bin/sh
# Builds SpiderLib, its tests and the SQL Server stand-in, starts the stand-in with src/schema.sql
# on 127.0.0.1:1433, runs every test under Mono, and stops the stand-in again.
set -e
cd "$(dirname "$0")"
missing=""
for p in mono-devel libmono-system-data4.0-cil libmono-system-windows-forms4.0-cil libmono-system-xml-linq4.0-cil; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi
dotnet build tests/SpiderLib.Tests
dotnet build stubs/SqlServerStub
db=$(mktemp -d)
dotnet stubs/SqlServerStub/bin/Debug/net10.0/SqlServerStub.dll "$db/spider.db" --script src/schema.sql > "$db/stub.log" 2>&1 &
stub=$!
trap 'kill $stub; rm -rf "$db"' EXIT
until grep -q listening "$db/stub.log"; do kill -0 $stub; sleep 0.2; done
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
status=0
timeout 900 mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/SpiderLib.Tests/bin/Debug/net48/SpiderLib.Tests.dll > "$db/tests.log" 2>&1 || status=$?
cat "$db/tests.log"
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$db/tests.log" |
    { read total errors failed skipped; echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; }
exit $status
