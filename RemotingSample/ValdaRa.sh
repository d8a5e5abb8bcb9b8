#!/bin/sh
# Laid out as update/Server/ValdaRa.exe: starts the server under the process name ValdaRa, its
# input held open as a console's is, so that its closing ReadLine waits as it does on Windows.
d=$(dirname "$0")
f=$(mktemp -u) && mkfifo "$f" && exec 0<>"$f" && rm -f "$f"
exec "$d/ValdaRa" "$d/bin/ValdaRa.exe" "$@"
