#!/usr/bin/env bash
# Stand-in for the AldaNex sign-in service, for local runs and tests: makes certs, trusts the CA for Mono, starts the service.
set -u
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
cd "$DIR" || exit 1
DLL="$DIR/bin/Debug/net10.0/AldaNexService.dll"
URL="https://dsl-us.aldanex.com/"

mkdir -p certs
if [ ! -f certs/ca.pem ] || [ ! -f certs/ca.key ]; then
  rm -f certs/server.pem certs/server.key
  openssl genpkey -quiet -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -out certs/ca.key || exit 1
  openssl req -x509 -key certs/ca.key -sha256 -days 3650 -out certs/ca.pem \
    -subj "/CN=AldaNex Inc Root CA" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" || exit 1
fi
if [ ! -f certs/server.pem ] || [ ! -f certs/server.key ]; then
  openssl genpkey -quiet -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -out certs/server.key || exit 1
  openssl req -new -key certs/server.key -out certs/server.csr -subj "/CN=dsl-us.aldanex.com" || exit 1
  printf '%s\n' "subjectAltName=DNS:dsl-us.aldanex.com,DNS:aldanexinc.aldanex.com" "basicConstraints=CA:FALSE" \
    "keyUsage=critical,digitalSignature,keyEncipherment" "extendedKeyUsage=serverAuth" > certs/server.ext
  out=$(openssl x509 -req -in certs/server.csr -CA certs/ca.pem -CAkey certs/ca.key -set_serial "0x$(openssl rand -hex 16)" \
    -sha256 -days 825 -extfile certs/server.ext -out certs/server.pem 2>&1) || { echo "$out" >&2; exit 1; }
  rm -f certs/server.csr certs/server.ext
fi

# cert-sync makes the user store equal to the list; a second run is needed when an older CA with the
# same subject was there (the first run then only drops it from Mono's BTLS store).
cert-sync --user certs/ca.pem >/dev/null && cert-sync --user certs/ca.pem >/dev/null || exit 1

HOSTS_LINE="127.0.0.1 dsl-us.aldanex.com aldanexinc.aldanex.com"
grep -qxF "$HOSTS_LINE" /etc/hosts || echo "$HOSTS_LINE" >> /etc/hosts

if [ -f service.pid ] && kill -0 "$(cat service.pid)" 2>/dev/null; then
  echo "AldaNex stand-in already running (pid $(cat service.pid))"
else
  rm -f service.pid
  if [ ! -f "$DLL" ] || [ -n "$(find "$DIR" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$DLL")" ]; then
    dotnet build "$DIR/AldaNexService.csproj" -nologo -v q -clp:ErrorsOnly || exit 1
  fi
  nohup dotnet "$DLL" --contentRoot "$DIR" > "$DIR/service.log" 2>&1 < /dev/null &
  echo $! > service.pid
  STARTED=1
fi

for _ in $(seq 1 60); do
  if curl -sf --cacert certs/ca.pem -o /dev/null "$URL"; then
    echo "AldaNex stand-in answers at $URL (pid $(cat service.pid))"
    exit 0
  fi
  sleep 0.5
done
echo "AldaNex stand-in did not answer at $URL; see $DIR/service.log" >&2
tail -n 20 service.log >&2
[ -n "${STARTED:-}" ] && bash "$DIR/stop.sh"
exit 1
