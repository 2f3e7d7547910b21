#!/usr/bin/env bash
# Starts "Монитор wMBus" against the stand-in for the receiver module (stubs/): builds the
# solution, links a socat pty pair as /dev/ttyUSB0 (the program's end) and /tmp/wmbus-module (the
# module's end), plays the module there with stubs/WmBusModuleStub and opens the window. Closing
# the window stops the stand-in and socat. Extra arguments go to the stand-in, e.g.
#   ./run-monitor.sh --interval 2 --meters my-meters.txt --list-size 4 --overflow 3
set -euo pipefail
cd "$(dirname "$0")"

program_port=/dev/ttyUSB0
module_port=/tmp/wmbus-module

if [ -e "$program_port" ]; then
    echo "$program_port exists already: is another run or a real module using it?" >&2
    exit 1
fi

dotnet build Project_WMBus.slnx -nologo -v q
stubs/with-pty-shim true

socat_pid=
stub_pid=
stop() {
    if [ -n "$stub_pid" ]; then kill "$stub_pid" 2>/dev/null || true; fi
    # On SIGTERM socat removes both links.
    if [ -n "$socat_pid" ]; then kill -TERM "$socat_pid" 2>/dev/null || true; wait "$socat_pid" 2>/dev/null || true; fi
}
trap stop EXIT
trap 'exit 130' INT TERM

socat "pty,link=$program_port,raw,echo=0" "pty,link=$module_port,raw,echo=0" &
socat_pid=$!
for _ in $(seq 100); do
    if [ -e "$program_port" ] && [ -e "$module_port" ]; then break; fi
    sleep 0.1
done
if ! [ -e "$program_port" ] || ! [ -e "$module_port" ]; then
    echo "socat made no pty pair" >&2
    exit 1
fi

stubs/with-pty-shim mono stubs/WmBusModuleStub/bin/Debug/net48/WmBusModuleStub.exe \
    --port "$module_port" --meters stubs/meters.txt "$@" > >(sed -u 's/^/[module] /') 2>&1 &
stub_pid=$!

program=(env MONO_IOMAP=all stubs/with-pty-shim mono src/Project_PELVOMEX_monitor/bin/Debug/net48/Project_PELVOMEX_monitor.exe)
echo "Opening the window: choose the port $program_port and create the module object."
if [ -n "${DISPLAY:-}" ]; then
    "${program[@]}"
else
    xvfb-run -a "${program[@]}"
fi
