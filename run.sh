#!/usr/bin/env bash
# Builds the app, starts the stand-in servers on a free loopback port, runs the phone (stubs/Device)
# against them, and stops the servers when the phone ends. Arguments go to the phone (--tablet).
# The servers keep what they are told in $VELLEVAN_SERVERS (default beside the app's data).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/Servers -nologo -v q
dotnet build stubs/Device -nologo -v q
out=$(mktemp)
state="${VELLEVAN_SERVERS:-$HOME/.local/share/VelleVan-servers.json}"
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll --urls http://127.0.0.1:0 --state "$state" > "$out" &
servers=$!
trap 'kill "$servers" 2>/dev/null; rm -f "$out"' EXIT
for _ in $(seq 100); do grep -q '^Listening on ' "$out" && break; sleep 0.1; done
address=$(sed -n 's/^Listening on //p' "$out")
[ -n "$address" ] || { echo "the servers did not start" >&2; exit 1; }
export VELLEVAN_SITE="$address" VELLEVAN_ENDPOINT="$address"
export VELLEVAN_DATA="${VELLEVAN_DATA:-$HOME/.local/share/VelleVan}"
dotnet run --project stubs/Device --no-build -- "$@"
