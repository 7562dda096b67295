#!/usr/bin/env bash
# Starts the program against the stand-in unit on the stand-in serial line: builds the program,
# the unit and the pseudo-terminal shim, opens a socat null-modem pair whose program end is
# $KBD_PORT (/dev/ttyUSB0 unless set), runs the unit on the far end and the program with the
# shim, and stops the line and the unit when the program closes.
set -e
cd "$(dirname "$0")/.."
PORT=${KBD_PORT:-/dev/ttyUSB0}
UNIT_END=$(mktemp -u /tmp/kbd-unit.XXXXXX)
gcc -shared -fPIC -o stubs/pty_modem_lines.so stubs/pty_modem_lines.c -ldl
dotnet build src -nologo -v q
dotnet build stubs/Unit -nologo -v q
socat pty,raw,echo=0,link="$PORT" pty,raw,echo=0,link="$UNIT_END" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
while [ ! -e "$PORT" ] || [ ! -e "$UNIT_END" ]; do sleep 0.1; done
export LD_PRELOAD=$PWD/stubs/pty_modem_lines.so
mono stubs/Unit/bin/Debug/net48/Unit.exe "$UNIT_END" &
mono src/bin/Debug/net48/ParkingSensorsProgrammer.exe
