#!/bin/bash
# Builds, starts PostgreSQL (creating the role and database when missing) and the site
# (fastcgi-mono-server4 behind nginx), then prints its URL.
# BRINOVEL_PORT (8080) and BRINOVEL_DB (brinovel) choose another instance; BRINOVEL_FRESH=1 recreates its database.
set -e
cd "$(dirname "$0")"
root=$PWD
port=${BRINOVEL_PORT:-8080}
db=${BRINOVEL_DB:-brinovel}
run=$root/.run/$port
mkdir -p "$run" 001_Brinovel/src/UploadFiles
./build.sh

as_postgres() { if [ "$(id -u)" = 0 ]; then su postgres -c "$1"; else sudo -u postgres sh -c "$1"; fi; }
pg_ctlcluster 15 main status >/dev/null 2>&1 || as_postgres "pg_ctlcluster 15 main start"
for i in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
# The receipt printer (setting 9) is a device: CUPS' PDF printer "Receipt" stands in for it (PDFs in ~/PDF).
as_root() { if [ "$(id -u)" = 0 ]; then sh -c "$1"; else sudo sh -c "$1"; fi; }
pgrep -x cupsd >/dev/null || as_root /usr/sbin/cupsd
for i in $(seq 30); do lpstat -r >/dev/null 2>&1 && break; sleep 1; done
lpstat -p Receipt >/dev/null 2>&1 ||
    as_root "lpadmin -p Receipt -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_noopt.ppd 2>/dev/null"
as_postgres "psql -tAc \"select 1 from pg_roles where rolname='brinovel'\"" | grep -q 1 ||
    as_postgres "psql -qc \"create role brinovel login createdb password 'brinovel'\""
if [ "$BRINOVEL_FRESH" = 1 ]; then as_postgres "dropdb --if-exists --force $db"; fi
as_postgres "psql -tAc \"select 1 from pg_database where datname='$db'\"" | grep -q 1 ||
    as_postgres "createdb -O brinovel -E UTF8 -T template0 $db"

# The connection string is "Dsn=brinovel"; this instance's DSN points at its own database.
cat > "$run/odbc.ini" <<INI
[brinovel]
Driver=PostgreSQL Unicode
Servername=127.0.0.1
Port=5432
Database=$db
Username=brinovel
Password=brinovel
INI
export ODBCINI=$run/odbc.ini

if [ -f "$run/fastcgi.pid" ] && kill -0 "$(cat "$run/fastcgi.pid")" 2>/dev/null; then
    echo "already running: http://127.0.0.1:$port/"; exit 0
fi
fcgi_port=$((port + 1000))
# Started from the run directory: files the code writes to relative (Windows) paths land there;
# each instance compiles the site into its own temporary directory.
mkdir -p "$run/tmp"
cd "$run"
TMPDIR=$run/tmp setsid fastcgi-mono-server4 /applications=/:"$root/001_Brinovel/src" /socket=tcp:127.0.0.1:$fcgi_port \
    > "$run/fastcgi.log" 2>&1 < /dev/null &
echo $! > "$run/fastcgi.pid"
cd "$root"
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx.err;
events { worker_connections 256; }
http {
    access_log off;
    client_max_body_size 100m;
    charset utf-8;
    client_body_temp_path $run/body; fastcgi_temp_path $run/fastcgi; proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi; scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$port;
        root $root/001_Brinovel/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_index Default.aspx;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_read_timeout 600;
            fastcgi_pass 127.0.0.1:$fcgi_port;
        }
    }
}
CONF
nginx -c "$run/nginx.conf"
for i in $(seq 120); do
    code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/Account/Login.aspx" || true)
    [ "$code" = 200 ] && break
    sleep 1
done
echo "http://127.0.0.1:$port/"
