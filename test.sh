#!/bin/bash
# Builds every project and runs all tests (forms open under Xvfb).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
xvfb-run -a dotnet test TaltaTec.slnx "$@"
