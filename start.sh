#!/usr/bin/env bash
# Starts the attendance API stand-in, the sign-in stand-in and the app; Ctrl+C stops all three.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src/UserAttendanceApp.csproj
dotnet build stubs/UserAttendanceApi/UserAttendanceApi.csproj
dotnet build stubs/SignIn/SignIn.csproj
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet run --no-build --project stubs/UserAttendanceApi --urls http://localhost:5001 &
dotnet run --no-build --project stubs/SignIn --urls https://localhost:5002 &
dotnet run --no-build --project src
