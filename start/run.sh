#!/usr/bin/env bash
# Starts the stand-in servers from stubs/, then the client against them on 127.0.0.1.
# Lines typed on standard input go to the touch console (e.g. "ChangeLogLevel Root Debug").
# Arguments are settings of the servers (e.g. "--config-version 1.8.0").
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build start/Start.csproj -v q -nologo >/dev/null
dotnet build stubs/Servers/Servers.csproj -v q -nologo >/dev/null
# The stand-ins keep accounts in memory, so each run starts with a new player.
export UNITY_PERSISTENT_DATA_PATH="$(mktemp -d)"
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll --host 127.0.0.1 "$@" &
servers=$!
trap 'kill $servers 2>/dev/null' EXIT
sleep 2
dotnet start/bin/Debug/net10.0/Start.dll 127.0.0.1
