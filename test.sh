#!/usr/bin/env bash
# Builds every project and runs every test assembly under Mono (form tests need a display: Xvfb).
set -euo pipefail
export MONO_DEBUG=no-gdb-backtrace  # a crash ends the run instead of waiting on a debugger
cd "$(dirname "$0")"
dotnet build RagsDesigner.slnx -v q -nologo
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
status=0
for dll in tests/*/bin/Debug/net48/*.Tests.dll; do
    xvfb-run -a mono "$runner" "$dll" || status=1
done
exit $status
