#!/usr/bin/env bash
# vsftpd for the FTP tests (parts 002, 003), all on 127.0.0.1:
#   10021 plain FTP and explicit TLS (AUTH TLS), passive ports 10100-10120
#   10990 implicit TLS, passive ports 10121-10140
# Local user ftpuser / FtpPass1 (made here), chrooted to its home /tmp/alsavia-ftp/home,
# write enabled; self-signed certificate made by openssl. SOCKS5 to it: transport.start.sh (dante 10080).
# Idempotent: a port that already answers is left alone.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
work=/tmp/alsavia-ftp

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

wait_for() {
  for _ in $(seq 1 50); do answers "$1" && return 0; sleep 0.2; done
  echo "vsftpd on port $1 did not start" >&2; return 1
}

mkdir -p "$work/home" /var/run/vsftpd/empty
if ! id ftpuser >/dev/null 2>&1; then
  useradd --home-dir "$work/home" --no-create-home --shell /bin/bash ftpuser
fi
echo 'ftpuser:FtpPass1' | chpasswd
chown ftpuser:ftpuser "$work/home"
if [ ! -f "$work/cert.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=127.0.0.1 \
    -keyout "$work/key.pem" -out "$work/cert.pem" 2>/dev/null
fi

answers 10021 || { vsftpd "$here/ftp-vsftpd.conf"; wait_for 10021; }
answers 10990 || { vsftpd "$here/ftp-vsftpd-implicit.conf"; wait_for 10990; }
