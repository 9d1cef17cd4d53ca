#!/usr/bin/env bash
# Starts Meltetix on this machine, with the terminal stand-in of stubs/terminal as COM1.
# Usage: examples/start.sh job <request.xml> [answer.xml]   file job (/in: /out:), prints the answer
#        examples/start.sh embedded <request.xml>           the COM client's part (examples/EmbeddedExample)
#        examples/start.sh server                           WCF server + tray icon, config examples/requests/ConfigServer.xml
#        examples/start.sh config                           configuration window (ConfigServer.xml beside Meltetix.exe)
# Without a DISPLAY the windows run under xvfb-run.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
bin=$root/001_Meltetix/src/Meltetix/bin/Debug/net48
[ -f "$bin/Meltetix.exe" ] && [ -f "$root/examples/EmbeddedExample/bin/Debug/net48/EmbeddedExample.exe" ] || dotnet build -v q "$root/Meltetix.slnx" >&2
x() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a "$@"; fi; }
abs() { echo "$(cd "$(dirname "$1")" && pwd)/$(basename "$1")"; }
if [ "$1" = config ]; then x mono "$bin/Meltetix.exe" /config; exit; fi
dir=$(mktemp -d)
pid=$(bash "$root/stubs/terminal/start.sh" "$dir" 1 "$root/examples/requests/terminal-data.json")
trap 'kill $pid 2>/dev/null; rm -rf "$dir"' EXIT
export LD_PRELOAD=$(bash "$root/stubs/shim/build.sh")
case "$1" in
  job) req=$(abs "$2"); ans=$(abs "${3:-answer.xml}")
       (cd "$dir" && x mono "$bin/Meltetix.exe" "/in:$req" "/out:$ans") && cat "$ans" ;;
  embedded) req=$(abs "$2"); (cd "$dir" && x mono "$root/examples/EmbeddedExample/bin/Debug/net48/EmbeddedExample.exe" "$req") ;;
  server) cp "$root/examples/requests/ConfigServer.xml" "$bin/ConfigServer.xml"
          (cd "$dir" && x mono "$bin/Meltetix.exe" /server) ;;
  *) sed -n 3,7p "$0"; exit 2 ;;
esac
