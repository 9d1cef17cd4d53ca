#!/usr/bin/env bash
# Starts the terminal stand-in (terminal.py, replaces the CipherLab 8000L data terminal) behind
# socat on a pseudo-terminal linked as <folder>/COM<n>, and builds the LD_PRELOAD shim.
# Usage: stubs/terminal/start.sh <folder> <n> <datafile.json>
#   - returns once <folder>/COM<n> exists; prints the PID of socat (kill it to stop the stand-in;
#     the stand-in ends with it) and writes it to <folder>/COM<n>.pid
#   - the program opening the port runs with its current folder = <folder> (Mono opens "COM<n>"
#     relative to it) and LD_PRELOAD=$(bash stubs/shim/build.sh) (printed path of ptyshim.so).
#   - the tables live for the run (across port open/close); a new start reloads <datafile>.
set -e
[ $# -eq 3 ] || { echo "usage: $0 <folder> <n> <datafile.json>" >&2; exit 2; }
here=$(cd "$(dirname "$0")" && pwd)
bash "$here/../shim/build.sh" >/dev/null
folder=$(cd "$1" && pwd); link="$folder/COM$2"; data=$(cd "$(dirname "$3")" && pwd)/$(basename "$3")
rm -f "$link"
LD_PRELOAD= socat "pty,raw,echo=0,link=$link" "EXEC:python3 -u $here/terminal.py $data $link" </dev/null >/dev/null 2>"$link.log" &
pid=$!
for _ in $(seq 100); do [ -e "$link" ] && break; kill -0 $pid 2>/dev/null || break; sleep 0.05; done
[ -e "$link" ] || { cat "$link.log" >&2; exit 1; }
echo $pid > "$link.pid"
echo $pid
