#!/usr/bin/env bash
# Makes the server stand-in's self-signed certificate, for 127.0.0.1 and localhost, and a bundle
# of the system's CAs plus it, which clients trust through SSL_CERT_FILE. One certificate for the
# whole machine, in /tmp/inbox-server-cert: every stand-in, of any clone, also answers MSAL's
# authority check on the shared port 443, so all must show the same certificate. Keeps a
# certificate that is still good, prints the bundle's path.
set -euo pipefail
dir=/tmp/inbox-server-cert
mkdir -p "$dir"
exec 9>"$dir/.lock"
flock 9
if ! openssl x509 -checkend 86400 -noout -in "$dir/server.crt" >/dev/null 2>&1 || [ ! -s "$dir/server.key" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 825 -subj "/CN=localhost" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" \
    -keyout "$dir/server.key" -out "$dir/server.crt" >/dev/null 2>&1
fi
{ cat /etc/ssl/certs/ca-certificates.crt 2>/dev/null || true; cat "$dir/server.crt"; } > "$dir/ca-bundle.crt.new"
mv "$dir/ca-bundle.crt.new" "$dir/ca-bundle.crt"
echo "$dir/ca-bundle.crt"
