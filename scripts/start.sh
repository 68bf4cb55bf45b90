#!/usr/bin/env bash
# Starts the task server with what it needs: MariaDB, Redis and the SMS gateway stand-in.
# Main ends at the first character it reads, so standard input is held open; stop it with Ctrl-C.
set -eu
cd "$(dirname "$0")/.."
bash scripts/setup.sh
dotnet build src/UpDateImg -nologo -v q
sms_port=$(sed -n 's/.*key="SmsGateway_Host" value="[^:]*:\([0-9]*\)".*/\1/p' src/UpDateImg/App.config)
python3 stubs/sms_gateway.py "$sms_port" "$PWD/sms_gateway.log" &
sms=$!
trap 'kill $sms' EXIT
cd src/UpDateImg/bin/Debug/net48
tail -f /dev/null | mono UpDateImg.exe
