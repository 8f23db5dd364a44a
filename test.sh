#!/usr/bin/env bash
# Builds everything and runs the tests. /Application is linked to src/ (the content) and
# /Documents to test-documents/, so the tests never touch the saved game in documents/.
set -eo pipefail
cd "$(dirname "$0")"
mkdir -p test-documents
ln -sfn "$PWD/src" /Application
ln -sfn "$PWD/test-documents" /Documents
log=$(mktemp)
trap 'rm -f "$log"' EXIT
dotnet test tests/EarthAssault.Tests.csproj -nologo "$@" | tee "$log"
# The count in the plain form "N passed, N failed".
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/\2 passed, \1 failed/p' "$log"
