#!/usr/bin/env bash
# Installs what the wizard needs on this machine: Debian's Mono, Xvfb and OpenSSL, and a
# localhost certificate for the EWS stand-in (stubs/localhost.pem), trusted for Mono.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v openssl >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xauth openssl
fi
if [ ! -f stubs/localhost.pem ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost -keyout stubs/localhost.key -out stubs/localhost.pem 2>/dev/null
fi
cert-sync --user stubs/localhost.pem >/dev/null
