#!/usr/bin/env bash
# Serves src/ with fastcgi-mono-server4 behind nginx on 127.0.0.1:$PORT (default 8080) until stopped.
# Makes src/App_Data/site.db from schema.sql and src/node_modules from package.json when they are missing.
set -e
root=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
[ -f "$root/src/App_Data/site.db" ] || sqlite3 "$root/src/App_Data/site.db" < "$root/src/App_Data/schema.sql"
[ -d "$root/src/node_modules" ] || (cd "$root/src" && npm install --no-audit --no-fund --silent)
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
user $(id -un);
pid $run/nginx.pid;
error_log stderr;
events {}
http {
  include /etc/nginx/mime.types;
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    location /stubs/ { alias $root/stubs/; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME $root/src\$fastcgi_script_name;
      fastcgi_pass unix:$run/mono.sock;
    }
  }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
fastcgi-mono-server4 --applications=/:"$root/src" --socket=unix:"$run/mono.sock" --printlog=false &
nginx -c "$run/nginx.conf" &
wait -n
