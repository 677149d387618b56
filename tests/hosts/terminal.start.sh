#!/usr/bin/env bash
# Telnet host for TelnetTests: busybox telnetd (Debian busybox-static has the applet) on 127.0.0.1:10023 running /bin/sh (no login).
# socat (pty pairs) and lrzsz (sx/rb) are started by the terminal tests themselves.
set -euo pipefail
answers() { (exec 3<>/dev/tcp/127.0.0.1/10023) 2>/dev/null; }
answers && exit 0
busybox telnetd -p 10023 -b 127.0.0.1 -l /bin/sh
for i in $(seq 1 50); do answers && exit 0; sleep 0.1; done
echo "telnetd did not start on 127.0.0.1:10023" >&2
exit 1
