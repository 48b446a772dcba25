#!/usr/bin/env bash
# Installs the DocumentDB stand-in, makes its localhost certificate and starts it in the background.
# Prints the server's PID; the certificate for SSL_CERT_FILE is stubs/documentdb/cert.pem.
set -e
cd "$(dirname "$0")"
npm ci --silent >&2
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=localhost \
  -addext subjectAltName=DNS:localhost,IP:127.0.0.1 -keyout key.pem -out cert.pem 2>/dev/null
node server.js >server.log 2>&1 &
echo $!
for i in $(seq 50); do grep -q "stand-in on" server.log && exit 0; sleep 0.2; done
echo "DocumentDB stand-in did not start" >&2; cat server.log >&2; exit 1
