#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono and Xvfb, with HOME in a fresh folder
# (Mono keeps the registry, and so the trial state, under HOME).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build LinearCutter.sln -nologo -v q
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
runner="${packages%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
home="$(mktemp -d)"
set +e
HOME="$home" xvfb-run -a mono "$runner" tests/bin/Debug/net48/LinearCutter.Tests.dll -noshadow -parallel none "$@" | tee /tmp/lc-tests.log
rc=${PIPESTATUS[0]}
set -e
rm -rf "$home"
line=$(grep -E '^=== TEST EXECUTION SUMMARY|Total: [0-9]+' /tmp/lc-tests.log | tail -1)
total=$(sed -nE 's/.*Total: ([0-9]+).*/\1/p' <<<"$line"); failed=$(sed -nE 's/.*Failed: ([0-9]+).*/\1/p' <<<"$line")
errors=$(sed -nE 's/.*Errors: ([0-9]+).*/\1/p' <<<"$line")
total=${total:-0}; failed=$(( ${failed:-0} + ${errors:-0} ))
echo "$(( total - failed )) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$total" -gt 0 ]
