#!/usr/bin/env bash
# Builds every part that compiles (Garlario.slnx) into bin/ and runs all tests under Mono.
# Usage: ./build.sh          build and test
#        ./build.sh build    build only
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Garlario.slnx -nologo -v quiet -clp:ErrorsOnly -m
[ "${1:-}" = build ] && exit 0
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
tests=$(ls bin/*.Tests.dll 2>/dev/null || true)
if [ -z "$tests" ]; then echo "no test assembly built yet"; echo "0 passed, 0 failed"; exit 0; fi
export MONO_IOMAP=all
run=(mono "$runner")
if command -v xvfb-run >/dev/null; then run=(xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner"); fi
total=0; failed=0; rc=0
for t in $tests; do   # one runner process per test assembly: WinForms and simulator threads stay apart
  out=$("${run[@]}" "$t" -parallel none -noshadow 2>&1) || rc=1
  echo "$out"
  t_total=$(echo "$out" | sed -n 's/.*Total: \([0-9]*\).*/\1/p' | tail -n 1)
  if [ -z "$t_total" ]; then echo "no result from $t"; rc=1; continue; fi
  t_bad=$(echo "$out" | sed -n 's/.*Total: [0-9]*, Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 + \2/p' | tail -n 1)
  total=$((total + t_total)); failed=$((failed + ${t_bad:-0}))
done
echo "$((total - failed)) passed, $failed failed"
exit $rc
