#!/usr/bin/env bash
# Builds the library and runs its tests under mono, with a virtual display for the dialogs.
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
xvfb-run -a dotnet test tests/dbhelp.Tests.csproj
