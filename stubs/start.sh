#!/usr/bin/env bash
# Starts the Downloader with its stand-ins: stubs/start.sh FOLDER [arguments]
# Builds it, serves FOLDER with stubs/update_server.py on a 127.0.0.1 port, writes the settings file
# pointing ServerUrl at it, and runs Downloader.exe under Mono with http_proxy pointing at the same
# stand-in (so the connection check stays on this machine) and stubs/ first on PATH (msiexec.exe).
set -euo pipefail
stubs=$(cd "$(dirname "$0")" && pwd)
folder=$(cd "${1:?usage: stubs/start.sh FOLDER [arguments]}" && pwd)
shift
dotnet build "$stubs/../src/Downloader.csproj" -nologo -v q >&2
exe="$stubs/../src/bin/Debug/net48/Downloader.exe"

port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 "$stubs/update_server.py" "$port" "$folder" 2>/dev/null &
server=$!
trap 'kill $server' EXIT
until python3 -c "import socket; socket.create_connection(('127.0.0.1', $port))" 2>/dev/null; do sleep 0.1; done

printf '<Settings><ServerUrl>http://127.0.0.1:%s</ServerUrl></Settings>\n' "$port" > "$exe.settings.xml"
MONO_IOMAP=all http_proxy="http://127.0.0.1:$port" PATH="$stubs:$PATH" mono "$exe" "$@"
