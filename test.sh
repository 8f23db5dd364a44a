#!/usr/bin/env bash
# Builds everything and runs the tests. /Application is linked to src/ (the content) and
# /Documents to test-documents/, so the tests never touch the saved game in documents/.
set -e
cd "$(dirname "$0")"
mkdir -p test-documents
ln -sfn "$PWD/src" /Application
ln -sfn "$PWD/test-documents" /Documents
dotnet test tests/EarthAssault.Tests.csproj -nologo "$@"
