#!/usr/bin/env bash
# Telnet hosts for TelnetTests: busybox telnetd (Debian busybox-static has the applet) running
# /bin/sh (no login) on 127.0.0.1:10023, and the same behind implicit TLS on 127.0.0.1:10992
# (socat with a self-signed certificate made here). socat (pty pairs) and lrzsz (sx/rb) are
# started by the terminal tests themselves.
set -euo pipefail
answers() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
wait_for() { for i in $(seq 1 50); do answers $1 && return 0; sleep 0.1; done; echo "nothing answers on 127.0.0.1:$1" >&2; exit 1; }

answers 10023 || { busybox telnetd -p 10023 -b 127.0.0.1 -l /bin/sh; wait_for 10023; }

if ! answers 10992; then
  dir=/tmp/alsavia-telnet-tls
  mkdir -p $dir
  [ -s $dir/server.pem ] || {
    openssl req -x509 -newkey rsa:2048 -nodes -keyout $dir/key.pem -out $dir/cert.pem -days 365 -subj /CN=127.0.0.1 2>/dev/null
    cat $dir/key.pem $dir/cert.pem > $dir/server.pem
  }
  setsid socat openssl-listen:10992,bind=127.0.0.1,reuseaddr,fork,cert=$dir/server.pem,verify=0 \
    exec:'busybox telnetd -i -l /bin/sh' > /dev/null 2>&1 < /dev/null &
  wait_for 10992
fi
