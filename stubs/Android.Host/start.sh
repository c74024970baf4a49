#!/usr/bin/env bash
# Starts the app on the Android host stand-in: builds it (the build's messages go to stderr), then
# runs it with the given arguments, <data folder> [route], relative to the calling folder; the
# screen it prints is the only output. The app finds its back ends through INBOX_SERVER_URL and
# trusts the server stand-in through SSL_CERT_FILE, both set by the caller.
set -euo pipefail
project="$(dirname "$0")/Android.Host.csproj"
dotnet build -v q -nologo "$project" >&2
exec dotnet run --no-build --project "$project" -- "$@"
