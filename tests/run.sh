#!/usr/bin/env bash
# Builds everything, then runs the tests one class at a time, each in its own process: every class gets
# its own phone and its own start of the app, as the app keeps its state in statics.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build ElneRen.sln || exit 1
passed=0; failed=0
for c in $(grep -ho 'public class [A-Za-z]*Tests\b' tests/*.cs | awk '{print $3}' | sort -u); do
  out=$(dotnet test tests/ElneRen.Tests.csproj --no-build --filter "FullyQualifiedName~ElneRen.Tests.$c." 2>&1)
  echo "$out" | grep -E '^\s+Failed |Error Message|Assert|Passed!|Failed!' | head -40
  p=$(echo "$out" | grep -oE 'Passed: +[0-9]+' | grep -oE '[0-9]+' | tail -1)
  f=$(echo "$out" | grep -oE 'Failed: +[0-9]+' | grep -oE '[0-9]+' | tail -1)
  if [ -z "$p" ]; then echo "$out" | tail -20; f=$((${f:-0} + 1)); fi
  passed=$((passed + ${p:-0})); failed=$((failed + ${f:-0}))
done
echo "tests: $passed passed, $failed failed"
[ "$failed" = 0 ]
