#!/usr/bin/env bash
# SMTP host for the SMTP tests (part 009), on 127.0.0.1:
#   10025 postfix (config dir /tmp/alsavia-smtp/postfix, from smtp-postfix-*.cf): local users
#         mailuser and mailuser2 (password MailPass1, ~/Maildir/) at localhost and alsavia.test,
#         STARTTLS (self-signed), AUTH PLAIN/LOGIN/CRAM-MD5/DIGEST-MD5 through dovecot's auth
#         socket (smtp-dovecot.conf, base_dir /tmp/alsavia-smtp/dovecot), DSN
#   10053 dnsmasq (smtp-dnsmasq.conf): MX of alsavia.test is localhost
# Idempotent: what already answers is left alone.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/alsavia-smtp

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

mkdir -p "$run/postfix" "$run/dovecot" "$run/dovecot-state"
for user in mailuser mailuser2; do
  id "$user" >/dev/null 2>&1 || useradd --create-home --shell /usr/sbin/nologin "$user"
  echo "$user:{PLAIN}MailPass1" 
done > "$run/dovecot-users"

if ! answers 10025; then
  [ -f "$run/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=mail.alsavia.test \
    -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
  sed "s#@RUN@#$run#g" "$here/smtp-dovecot.conf" > "$run/dovecot.conf"
  # Its socket and pid files outlive a dovecot (state in /tmp is kept): start it afresh.
  pkill -f "dovecot -c $run/dovecot.conf" || true
  for _ in $(seq 1 50); do pgrep -f "dovecot -c $run/dovecot.conf" >/dev/null || break; sleep 0.2; done
  rm -f "$run/dovecot/master.pid"
  dovecot -c "$run/dovecot.conf"
  sed "s#@RUN@#$run#g" "$here/smtp-postfix-main.cf" > "$run/postfix/main.cf"
  cp "$here/smtp-postfix-master.cf" "$run/postfix/master.cf"
  mkdir -p "$run/queue" "$run/data"
  postfix -c "$run/postfix" set-permissions create-missing >/dev/null 2>&1 || true
  postfix -c "$run/postfix" start
  for _ in $(seq 1 50); do answers 10025 && break; sleep 0.2; done
  answers 10025 || { echo "postfix did not start on 10025" >&2; exit 1; }
fi

if ! answers 10053; then
  dnsmasq --conf-file="$here/smtp-dnsmasq.conf" --pid-file="$run/dnsmasq.pid"
fi
