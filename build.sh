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
log=$(mktemp)
set +e
if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then
  xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" $tests -parallel none -noshadow 2>&1 | tee "$log"
else
  mono "$runner" $tests -parallel none -noshadow 2>&1 | tee "$log"
fi
rc=${PIPESTATUS[0]}
set -e
total=0; failed=0
while read -r t f; do total=$((total + t)); failed=$((failed + f)); done < <(sed -n 's/.*Total: \([0-9]*\), Errors: [0-9]*, Failed: \([0-9]*\).*/\1 \2/p' "$log" | tail -n 1)
echo "$((total - failed)) passed, $failed failed"
rm -f "$log"
exit $rc
