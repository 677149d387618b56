#!/usr/bin/env bash
# NTP on 127.0.0.1 UDP 10123 (chronyd -x: serves this machine's clock, never adjusts it), and
# Time (RFC 868) on 10037 and Daytime (RFC 867) on 10013, TCP and UDP, from xinetd's internal
# services. Does nothing for a server that already runs; waits until each answers.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"

# A pid file outlives its process (/run is kept between runs) and its number may be taken by
# another process since: it counts only when that process has the server's name.
running() { [ "$(ps -o comm= -p "$(cat "$1" 2>/dev/null)" 2>/dev/null)" = "$2" ] || { rm -f "$1"; false; }; }

running /run/alsavia-chronyd.pid chronyd || chronyd -x -u root -f "$here/chrony.conf"
running /run/alsavia-xinetd.pid xinetd || xinetd -f "$here/xinetd.conf" -pidfile /run/alsavia-xinetd.pid

for i in $(seq 1 50); do
  if python3 - <<'PY' 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/10037 && exec 3<>/dev/tcp/127.0.0.1/10013); then exit 0; fi
import socket
s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
s.settimeout(0.5)
s.sendto(bytes([0x1b]) + bytes(47), ("127.0.0.1", 10123))
assert s.recv(100)[0] & 7 == 4
PY
  sleep 0.2
done
echo "NTP/Time/Daytime servers did not answer" >&2
exit 1
