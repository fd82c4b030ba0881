#!/usr/bin/env bash
# Starts the SQL Server stand-in, builds the example and runs it under mono.
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
source stubs/sqlserver/start.sh
dotnet build example/example.csproj -v q -nologo
PATH="$PWD/stubs:$PATH" mono example/bin/Debug/net48/example.exe
