#!/bin/bash
# Builds every project and runs all tests (forms open under Xvfb). The pty shim lets serial ports open on pseudo-terminals.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
mkdir -p stubs/ptyshim/bin
gcc -shared -fPIC -O2 -o stubs/ptyshim/bin/ptyshim.so stubs/ptyshim/ptyshim.c -ldl
export LD_PRELOAD="$PWD/stubs/ptyshim/bin/ptyshim.so"
# A test that hangs fails the run after ten minutes and is named, instead of holding it up.
xvfb-run -a dotnet test TaltaTec.slnx --blame-hang-timeout 10m "$@"
