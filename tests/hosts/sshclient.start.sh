#!/usr/bin/env bash
# OpenSSH sshd for the SSH client tests (part 010) on 127.0.0.1:10222 with tests/hosts/sshd_config.
# User sshuser / SshPass1!, who also logs in with the key pair /tmp/sshclient-host/id_rsa(.pub)
# (PEM, made here; the tests read the private key from there). Idempotent.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir=/tmp/sshclient-host

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if ! id sshuser >/dev/null 2>&1; then
  useradd --create-home --shell /bin/bash sshuser
fi
echo 'sshuser:SshPass1!' | chpasswd

mkdir -p "$dir" /run/sshd
[ -f "$dir/ssh_host_rsa_key" ] || ssh-keygen -q -t rsa -b 2048 -N '' -f "$dir/ssh_host_rsa_key"
[ -f "$dir/id_rsa" ] || ssh-keygen -q -t rsa -b 2048 -m PEM -N '' -f "$dir/id_rsa"
cp "$dir/id_rsa.pub" "$dir/authorized_keys"
chmod 644 "$dir/authorized_keys"

if ! answers 10222; then
  /usr/sbin/sshd -f "$here/sshd_config"
  for _ in $(seq 1 50); do answers 10222 && exit 0; sleep 0.2; done
  echo "sshd on 10222 did not start" >&2
  exit 1
fi
