#!/bin/sh
# Starts the program as the README says: the server stand-in (stubs/Server: game servers on 5055,
# HTTP back-end and resource files on 8080), then the player (stubs/Player) running Client.Main on
# the data in Data/. Build first with the README's build command. The server stops with the player.
cd "$(dirname "$0")" || exit 1
export UNITY_DATA_PATH="$PWD/Data"
# The server reads the operator's commands from this terminal (a background job would get none).
exec 3<&0
mono stubs/Server/bin/Debug/net48/StubServer.exe 0<&3 &
server=$!
trap 'kill $server 2>/dev/null' EXIT INT TERM
mono stubs/Player/bin/Debug/net48/Player.exe
