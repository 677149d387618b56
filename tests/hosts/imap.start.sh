#!/usr/bin/env bash
# Dovecot IMAP for the IMAP tests (parts 004/017) on 127.0.0.1: 10143 (plain, STARTTLS) and
# 10993 (implicit TLS), config tests/hosts/dovecot-imap.conf, state under /tmp/alsavia-imap.
# User imapuser / ImapPass1; its Maildir is owned by the system user alsaimap made here.
# Idempotent: does nothing when port 10143 already answers.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir=/tmp/alsavia-imap

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if answers 10143; then exit 0; fi

id alsaimap >/dev/null 2>&1 || useradd --system --no-create-home --shell /usr/sbin/nologin alsaimap
mkdir -p "$dir/run" "$dir/state" "$dir/mail"
chown -R alsaimap:alsaimap "$dir/mail"
echo 'imapuser:{PLAIN}ImapPass1' > "$dir/users"
chmod 0644 "$dir/users"
if [ ! -f "$dir/cert.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null
fi
[ -f "$dir/dh.pem" ] || openssl dhparam -dsaparam -out "$dir/dh.pem" 2048 2>/dev/null

rm -f "$dir/run/master.pid" # left by a dovecot that no longer answers (state in /tmp is kept)
dovecot -c "$here/dovecot-imap.conf"
for _ in $(seq 1 50); do
  if answers 10143 && answers 10993; then exit 0; fi
  sleep 0.2
done
echo "dovecot IMAP did not start on 10143/10993" >&2
tail -20 "$dir/dovecot.log" >&2 || true
exit 1
