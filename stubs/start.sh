#!/usr/bin/env bash
# Starts the ITSM stand-in (stubs/Program.cs) for the Jira Service Management and ConnectWise
# Manage servers on https://127.0.0.1:443, in the background. Run as root: it points the
# ConnectWise host names at this machine in /etc/hosts and makes a self-signed certificate for
# them and localhost that the system and Mono trust. Stop it with: kill "$(cat stubs/obj/stand-in.pid)"
set -euo pipefail
cd "$(dirname "$0")"

hosts="na.myconnectwise.net eu.myconnectwise.net au.myconnectwise.net staging.connectwisedev.com"
grep -q "# itsm stand-in" /etc/hosts || echo "127.0.0.1 $hosts # itsm stand-in" >> /etc/hosts

mkdir -p obj/cert
if [ ! -f obj/cert/stand-in.crt ]; then
  names="DNS:localhost,IP:127.0.0.1"
  for host in $hosts; do names="$names,DNS:$host"; done
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=ITSM stand-in" \
    -addext "subjectAltName=$names" -keyout obj/cert/stand-in.key -out obj/cert/stand-in.crt 2>/dev/null
fi
cp obj/cert/stand-in.crt /usr/local/share/ca-certificates/itsm-stand-in.crt
update-ca-certificates >/dev/null 2>&1
cert-sync --quiet /etc/ssl/certs/ca-certificates.crt

dotnet build -c Release -v q -nologo >/dev/null
nohup dotnet bin/Release/net10.0/ItsmStandIn.dll --urls https://127.0.0.1:443 \
  --Kestrel:Certificates:Default:Path=obj/cert/stand-in.crt \
  --Kestrel:Certificates:Default:KeyPath=obj/cert/stand-in.key > obj/stand-in.log 2>&1 &
echo $! > obj/stand-in.pid

for _ in $(seq 60); do
  grep -q "Now listening" obj/stand-in.log && { echo "ITSM stand-in listening on https://127.0.0.1:443"; exit 0; }
  kill -0 "$(cat obj/stand-in.pid)" 2>/dev/null || break
  sleep 0.5
done
cat obj/stand-in.log
exit 1
