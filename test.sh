#!/usr/bin/env bash
# Builds the library, starts the SQL Server stand-in and runs the tests under mono, with stubs/
# on PATH and a virtual display for the dialogs.
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
source stubs/sqlserver/start.sh
PATH="$PWD/stubs:$PATH" xvfb-run -a dotnet test tests/dbhelp.Tests.csproj
