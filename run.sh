#!/usr/bin/env bash
# Builds and starts the game. The pad script is read from standard input (see README.md).
# /Application is linked to src/ (the content) and /Documents to documents/ (the saved game and
# settings). A stand-in analytics collector (Python's http.server) listens on 127.0.0.1 and prints
# every hit the game sends through it.
set -e
cd "$(dirname "$0")"
dotnet build src/EarthAssault.csproj -nologo -v q >&2
mkdir -p documents
ln -sfn "$PWD/src" /Application
ln -sfn "$PWD/documents" /Documents

collector=$(mktemp -d)
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
(cd "$collector" && exec python3 -m http.server --bind 127.0.0.1 "$port") &
pid=$!
trap 'kill $pid 2>/dev/null; rm -rf "$collector"' EXIT
until python3 -c "import socket; socket.create_connection(('127.0.0.1', $port))" 2>/dev/null; do sleep 0.1; done

# The input stays open a second after the script ends, so the last hits are sent before the game ends.
{ cat; sleep 1; } | http_proxy="http://127.0.0.1:$port" dotnet src/bin/Debug/net10.0/EarthAssault.dll
