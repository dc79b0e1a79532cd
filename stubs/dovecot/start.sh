#!/usr/bin/env bash
# Starts the IMAP stand-in (Debian's dovecot-imapd, see dovecot.conf) on 127.0.0.1:1143.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p /tmp/dnetipc-dovecot/mail
cp "$here/users" /tmp/dnetipc-dovecot/users
chown dovecot:dovecot /tmp/dnetipc-dovecot/mail
dovecot -c "$here/dovecot.conf" stop 2>/dev/null && sleep 1 || true
dovecot -c "$here/dovecot.conf"
