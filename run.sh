#!/bin/bash
# Start: the resource server stand-in on assets/, then the player example against it; arguments go to the player (--frames N).
set -e
cd "$(dirname "$0")"
PORT=${ALTEZO_PORT:-8600}
dotnet build player/Player.csproj -nologo -v q
dotnet build stubs/ResourceServer/ResourceServer.csproj -nologo -v q
dotnet run --no-build --project stubs/ResourceServer -- "$PORT" assets &
SERVER=$!
trap 'kill $SERVER 2>/dev/null; wait $SERVER 2>/dev/null || true' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/"$PORT") 2>/dev/null; do sleep 0.2; done
ALTEZO_RESOURCE_SERVER=http://127.0.0.1:$PORT dotnet run --no-build --project player -- "$@"
