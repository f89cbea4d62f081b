#!/usr/bin/env bash
# Installs what the wizard needs on this machine: Debian's Mono, Xvfb and OpenSSL, and a
# localhost certificate for the EWS stand-in, trusted for Mono. The certificate is made once a
# machine: Mono's store keeps an older one of the same name beside a new one and fails on both.
set -e
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v openssl >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xauth openssl
fi
certs="$HOME/.config/mail-backup-wizard"
if [ ! -f "$certs/localhost.pem" ]; then
  mkdir -p "$certs"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost -keyout "$certs/localhost.key" -out "$certs/localhost.pem" 2>/dev/null
fi
cert-sync --user "$certs/localhost.pem" >/dev/null
