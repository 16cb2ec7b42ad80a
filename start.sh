#!/bin/bash
# Starts the program (TaltaTec.exe) under Mono with the device stand-ins; under Xvfb when there is no display.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -v q -nologo TaltaTec/TaltaTec.csproj
dotnet build -v q -nologo stubs/DeviceStandIns/DeviceStandIns.csproj
mkdir -p stubs/ptyshim/bin
gcc -shared -fPIC -O2 -o stubs/ptyshim/bin/ptyshim.so stubs/ptyshim/ptyshim.c -ldl
export LD_PRELOAD="$PWD/stubs/ptyshim/bin/ptyshim.so"
export MONO_IOMAP=all

# One run at a time on this machine (the tests that probe ports take the same lock): the /dev/ttyUSB<N> links
# and the port probes are machine-wide.
exec 9>/tmp/taltatec-ports.lock
flock 9

# Device stand-ins: simulated instruments on pseudo-terminals, stopped when the program ends.
mono stubs/DeviceStandIns/bin/Debug/net48/DeviceStandIns.exe &
standins=$!
# A killed stand-in leaves its /dev/ttyUSB<N> links pointing at closed ptys: those broken links are removed.
trap 'set +e; kill $standins 2>/dev/null; wait $standins 2>/dev/null; find /dev -maxdepth 1 -name "ttyUSB*" -xtype l -delete' EXIT

cd TaltaTec/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then
    mono TaltaTec.exe "$@"
else
    xvfb-run -a -s "-screen 0 1280x1024x24" mono TaltaTec.exe "$@"
fi
