#!/bin/bash
# Installs the Debian packages the site needs (when missing) and builds its assemblies into 001_Brinovel/src/bin.
set -e
cd "$(dirname "$0")"
packages="mono-complete mono-fastcgi-server4 nginx-light postgresql postgresql-client unixodbc odbc-postgresql libgdiplus wkhtmltopdf fonts-dejavu-core cups printer-driver-cups-pdf"
missing=""
for p in $packages; do
    dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "ok installed" || missing="$missing $p"
done
if [ -n "$missing" ]; then
    sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
    $sudo apt-get update -q
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -q --no-install-recommends $missing
fi
dotnet build 001_Brinovel/Brinovel.csproj -c Release -o 001_Brinovel/src/bin -nologo -v q
