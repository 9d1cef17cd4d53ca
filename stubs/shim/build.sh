#!/usr/bin/env bash
# Builds ptyshim.so (LD_PRELOAD shim of ptyshim.c) when missing or older than its source and
# prints its absolute path: export LD_PRELOAD=$(bash stubs/shim/build.sh)
d=$(cd "$(dirname "$0")" && pwd)
if [ ! "$d/ptyshim.so" -nt "$d/ptyshim.c" ]; then
  gcc -shared -fPIC -O2 -o "$d/ptyshim.so.$$" "$d/ptyshim.c" -ldl >&2 && mv -f "$d/ptyshim.so.$$" "$d/ptyshim.so" || exit 1
fi
echo "$d/ptyshim.so"
