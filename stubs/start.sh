#!/usr/bin/env bash
# Starts the back-end replacement (stubs/SyveNo.Server) and the phone stand-in (stubs/SyveNo.Host);
# then open http://127.0.0.1:5000 in a browser.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/dev-cert.sh
dotnet build SyveNo.sln -v q -nologo
export SYVENO_API_URL=http://127.0.0.1:26000/
export SYVENO_PAY_URL=http://127.0.0.1:26000/Pay
export SYVENO_PRIVACY_URL=http://127.0.0.1:26000/Policy/Privacy
(cd stubs/SyveNo.Server/bin/Debug/net10.0 && exec dotnet SyveNo.Server.dll) &
server=$!
trap 'kill $server 2>/dev/null' EXIT
echo "SyveNo: open http://127.0.0.1:5000"
dotnet stubs/SyveNo.Host/bin/Debug/net10.0/SyveNo.Host.dll
