#!/usr/bin/env bash
# Dovecot POP3 for the POP3 tests (part 018) on 127.0.0.1: 10110 (plain, STLS) and 10995
# (implicit TLS), config tests/hosts/dovecot-pop3.conf, state under /tmp/alsavia-pop3.
# User mailuser / PopPass1; its Maildir /tmp/alsavia-pop3/mail/mailuser is owned by the system
# user alsapop3 made here and writable by all (the tests put messages into it).
# Idempotent: does nothing when port 10110 already answers.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir=/tmp/alsavia-pop3

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if answers 10110; then exit 0; fi

id alsapop3 >/dev/null 2>&1 || useradd --system --no-create-home --shell /usr/sbin/nologin alsapop3
mkdir -p "$dir/run" "$dir/state" "$dir/mail/mailuser/new" "$dir/mail/mailuser/cur" "$dir/mail/mailuser/tmp"
chown -R alsapop3:alsapop3 "$dir/mail"
chmod -R 0777 "$dir/mail"
echo 'mailuser:{PLAIN}PopPass1' > "$dir/users"
chmod 0644 "$dir/users"
if [ ! -f "$dir/cert.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null
fi
[ -f "$dir/dh.pem" ] || openssl dhparam -dsaparam -out "$dir/dh.pem" 2048 2>/dev/null

rm -f "$dir/run/master.pid" # left by a dovecot that no longer answers (state in /tmp is kept)
dovecot -c "$here/dovecot-pop3.conf"
for _ in $(seq 1 50); do
  if answers 10110 && answers 10995; then exit 0; fi
  sleep 0.2
done
echo "dovecot POP3 did not start on 10110/10995" >&2
tail -20 "$dir/dovecot.log" >&2 || true
exit 1
