#!/usr/bin/env bash
# Creates the ASP.NET development certificate that the back-end replacement's https service domain uses, and makes
# this machine trust it (as `dotnet dev-certs https --trust` does on a desktop), so the app's HttpClient accepts it.
set -euo pipefail
dotnet dev-certs https >/dev/null 2>&1 || true
if [ "$(id -u)" = 0 ] && [ -d /usr/local/share/ca-certificates ]; then
    dotnet dev-certs https --export-path /usr/local/share/ca-certificates/aspnet-dev-syveno.crt --format Pem >/dev/null
    rm -f /usr/local/share/ca-certificates/aspnet-dev-syveno.key
    update-ca-certificates >/dev/null 2>&1
else
    dotnet dev-certs https --trust >/dev/null 2>&1 || true
fi
