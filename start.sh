#!/usr/bin/env bash
# Builds and starts the program against the stand-in server of stubs/ on this machine:
#   ./start.sh [arguments for the program, e.g. a mailto: URL or files]
# The stand-in listens on 127.0.0.1:$PORT (default 7070); the licence setting of the program's
# config file is pointed at it. Without a display the program runs under xvfb-run.
set -euo pipefail
cd "$(dirname "$0")"
if [ -z "${DISPLAY:-}" ]; then exec xvfb-run -a "$0" "$@"; fi
PORT=${PORT:-7070}
dotnet build -v q -nologo Z-Notifier.sln >/dev/null
out=src/bin/Debug/net48
sed -i "s#<value>http[^<]*/</value>#<value>http://127.0.0.1:$PORT/</value>#" $out/Z-Notifier.exe.config
mono stubs/StandInServer/bin/Debug/net48/StandInServer.exe "$PORT" &
server=$!
trap 'kill $server' EXIT
export MONO_IOMAP=all
mono $out/Z-Notifier.exe "$@"
# a saved setting restarts the program: keep the stand-in while any instance runs
while pgrep -f "Z-Notifier.exe" >/dev/null; do sleep 1; done
