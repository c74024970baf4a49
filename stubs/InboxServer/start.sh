#!/usr/bin/env bash
# Starts the server stand-in on https://127.0.0.1 (port 5443 unless --port=N; state in
# .local/state.json unless --state=FILE; an empty state seeded from --seed=FILE, e.g. seed.json;
# paths relative to this folder) after making its certificate; prints its address.
set -euo pipefail
cd "$(dirname "$0")"
cert="$(dirname "$(bash make-cert.sh)")"
exec dotnet run --project InboxServer.csproj -- --cert="$cert/server.crt" --key="$cert/server.key" "$@"
