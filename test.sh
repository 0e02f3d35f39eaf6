#!/usr/bin/env bash
# Builds the solution, starts the AldaNex service stand-in, runs every test under Mono inside
# xvfb-run, stops the stand-in, and ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")"
dotnet build Security.slnx -nologo -v q -clp:ErrorsOnly || exit 1
if [ -f stubs/AldaNexService/start.sh ]; then
  bash stubs/AldaNexService/start.sh || exit 1
  trap 'bash stubs/AldaNexService/stop.sh' EXIT
fi
out=tests/bin/Debug/net48
xvfb-run -a mono "$out/xunit.console.exe" "$out/Security.Tests.dll" -noshadow -parallel none | tee /tmp/security-tests.log
summary=$(grep -E 'Total: [0-9]+' /tmp/security-tests.log | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary"); total=${total:-0}
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary"); failed=${failed:-0}
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary"); errors=${errors:-0}
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary"); skipped=${skipped:-0}
[ -n "$summary" ] || errors=1
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$failed" -eq 0 ] && [ "$errors" -eq 0 ] && [ "$total" -gt 0 ]
