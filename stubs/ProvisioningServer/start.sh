#!/usr/bin/env bash
# Starts the local provisioning server on https://127.0.0.1:${PROVISIONING_PORT:-8443}/ and makes
# this user's .NET programs (the softphone, the tests) trust its certificate (--trust).
# More options: --port N, --data accounts.json, --cert path.pfx (see Program.cs).
set -euo pipefail
cd "$(dirname "$0")"
exec dotnet run --project ProvisioningServer.csproj -- --trust "$@"
