#!/usr/bin/env bash
# Starts the designer with the stand-in server for the maker's web services (started here unless it
# already listens). Usage: bash start.sh [game file]
# STANDIN_PORT (default 8731) is the server's port; STANDIN_VERSION (default 9.0.0.0) the version it announces.
set -eu
here="$(cd "$(dirname "$0")" && pwd)"
port="${STANDIN_PORT:-8731}"
if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    mono "$here/stubs/StandInServer/bin/Debug/net48/StandInServer.exe" "${STANDIN_VERSION:-9.0.0.0}" "$port" >"${TMPDIR:-/tmp}/standin-server.log" 2>&1 &
    sleep 1
fi
export http_proxy="http://127.0.0.1:$port"
if [ -z "${DISPLAY:-}" ]; then
    exec xvfb-run -a mono "$here/src/bin/Debug/net48/RagsDesigner.exe" "$@"
fi
exec mono "$here/src/bin/Debug/net48/RagsDesigner.exe" "$@"
