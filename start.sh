#!/usr/bin/env bash
# Builds, then starts the broker stand-in (stubs/ApplicationCredentialsBroker) and the gateway
# beside it on http://127.0.0.1:5000; further arguments go to the gateway. Ctrl+C stops both.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build Security.sln
dotnet stubs/ApplicationCredentialsBroker/bin/Debug/net10.0/ApplicationCredentialsBroker.dll &
trap 'kill $!' EXIT
dotnet run --no-build --project src/ZalviZa --urls http://127.0.0.1:5000 "$@"
