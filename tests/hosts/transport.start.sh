#!/usr/bin/env bash
# Proxies for the transport tests (part 007), all on 127.0.0.1:
#   10080 dante SOCKS5 with user alsaproxy / ProxyPass1 (a system user made here)
#   10081 dante SOCKS4/4a/5 without authentication
#   10888 tinyproxy HTTP CONNECT with basic authentication alsaproxy / ProxyPass1
#   10082 OpenSSH dynamic forwarding (ssh -D: SOCKS4, SOCKS4a, SOCKS5), which dante lacks for
#         SOCKS4a; it logs in to an sshd of its own on 10083
# The TLS server the TLS test uses is started by the test itself (SslStream, self-signed cert).
# Idempotent: a port that already answers is left alone.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

wait_for() {
  for _ in $(seq 1 50); do answers "$1" && return 0; sleep 0.2; done
  echo "transport host on port $1 did not start" >&2; return 1
}

if ! id alsaproxy >/dev/null 2>&1; then
  useradd --no-create-home --shell /usr/sbin/nologin alsaproxy
fi
echo 'alsaproxy:ProxyPass1' | chpasswd

for port in 10080 10081; do
  if ! answers "$port"; then
    danted -D -f "$here/transport-danted-$port.conf" -p "/tmp/transport-danted-$port.pid"
    wait_for "$port"
  fi
done

if ! answers 10888; then
  tinyproxy -c "$here/transport-tinyproxy.conf"
  wait_for 10888
fi

if ! answers 10082; then
  keys=/tmp/transport-ssh
  mkdir -p "$keys" /run/sshd
  [ -f "$keys/host_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$keys/host_key"
  [ -f "$keys/client_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$keys/client_key"
  answers 10083 || /usr/sbin/sshd -f "$here/transport-sshd.conf"
  wait_for 10083
  ssh -f -N -D 127.0.0.1:10082 -p 10083 -i "$keys/client_key" -o StrictHostKeyChecking=no \
    -o UserKnownHostsFile=/dev/null -o BatchMode=yes -o ExitOnForwardFailure=yes root@127.0.0.1
  wait_for 10082
fi
