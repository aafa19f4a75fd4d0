#!/usr/bin/env bash
# bash run.sh test   installs what is missing, starts PostgreSQL with the static-data database,
#                    builds and runs the tests.
# bash run.sh start  the same database, then builds and serves the web root src/ through
#                    fastcgi-mono-server4 behind nginx on 127.0.0.1:$PORT (default 8080).
set -euo pipefail
cd "$(dirname "$0")"
mode="${1:-test}"

need=()
command -v mono >/dev/null || need+=(mono-devel)
compgen -G '/usr/lib/postgresql/*/bin/postgres' >/dev/null || need+=(postgresql)
if [ "$mode" = start ]; then
    command -v nginx >/dev/null || need+=(nginx)
    command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
fi
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

# PostgreSQL: the StaticData database of Web.config, with its schema and the stubs' sample rows.
read -r version cluster _ status _ < <(pg_lsclusters -h | head -n 1)
[ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
runuser -u postgres -- psql -qc "CREATE ROLE backend LOGIN PASSWORD 'backend'" 2>/dev/null || true
runuser -u postgres -- createdb -O backend staticdata 2>/dev/null || true
PGPASSWORD=backend PGOPTIONS=--client-min-messages=warning psql -q -h 127.0.0.1 -U backend -d staticdata -v ON_ERROR_STOP=1 \
    -f src/App_Data/schema.sql -f stubs/static-data.sql

if [ "$mode" = test ]; then
    dotnet test tests/Backend.Tests.csproj
    exit
fi

dotnet build src/Backend.csproj -nologo -v q
port="${PORT:-8080}"
fastcgi_port="${FASTCGI_PORT:-9000}"
conf="$(mktemp -d)/nginx.conf"
cat > "$conf" <<NGINX
worker_processes 1;
pid ${conf%/*}/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $PWD/src;
        location / {
            fastcgi_pass 127.0.0.1:$fastcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
NGINX
nginx -c "$conf"
trap 'nginx -c "$conf" -s stop' EXIT
echo "Serving on http://127.0.0.1:$port/ (Ctrl-C stops)"
fastcgi-mono-server4 /applications=/:"$PWD/src/" /socket=tcp:127.0.0.1:"$fastcgi_port"
