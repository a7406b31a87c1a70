#!/usr/bin/env bash
# Runs COMMAND with the stand-ins up: builds the solution first (under the ordinary network
# settings), starts stubs/Web (the sites) and stubs/SqlServer (the database) on loopback, runs
# COMMAND with the proxy variables pointing at the web stand-in and SSL_CERT_FILE at its CA,
# then stops both and exits with COMMAND's status.
# STUB_WEB_DATA: the fresh copy of stubs/data that the web stand-in reads on each request.
# STUB_SQL_FILES: more .sql data files for the database stand-in (song.sql from KgHelper).
set -u
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")
dotnet build "$root/MusicToolkit.slnx" -nologo -v q >&2 || exit 1
work=$(mktemp -d)
cp -r "$here/data" "$work/data"
export STUB_WEB_DATA="$work/data"
web_port=18080
sql_port=14330
bin=bin/Debug/net10.0
dotnet "$here/Web/$bin/Web.dll" "$web_port" "$STUB_WEB_DATA" "$work/ca.pem" >"$work/web.log" 2>&1 &
web=$!
pids="$web"
if [ -f "$here/SqlServer/$bin/SqlServer.dll" ]; then
  dotnet "$here/SqlServer/$bin/SqlServer.dll" "$sql_port" "$root/DAL/schema.sql" "$here/data/shared.sql" ${STUB_SQL_FILES:-} >"$work/sql.log" 2>&1 &
  pids="$pids $!"
fi
stop() { kill $pids 2>/dev/null; wait $pids 2>/dev/null; }
for _ in $(seq 100); do
  up=1
  for port in $web_port $([ "$pids" = "$web" ] || echo $sql_port); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null || up=0
  done
  [ $up = 1 ] && [ -s "$work/ca.pem" ] && break
  sleep 0.2
done
if [ $up != 1 ]; then
  echo "stand-ins did not start:" >&2; cat "$work"/*.log >&2; stop; exit 1
fi
export http_proxy="http://127.0.0.1:$web_port" https_proxy="http://127.0.0.1:$web_port"
export HTTP_PROXY="$http_proxy" HTTPS_PROXY="$https_proxy" SSL_CERT_FILE="$work/ca.pem"
export no_proxy= NO_PROXY=
"$@"
status=$?
stop
exit $status
