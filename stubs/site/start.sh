#!/bin/bash
# Stand-in for a SharePoint web front end: builds the parts, lays out a site folder from their
# `12` hive folders and the stand-in's own pages, writes the registry values SharePoint setup would
# write, and serves the site with mono-fastcgi-server4 behind nginx on 127.0.0.1.
# Settings: PORT (8080), SITE (site/ at the root), SP_FARM_FILE (SITE/farm.xml, made from stubs/farm.xml).
set -euo pipefail
root=$(cd "$(dirname "$0")/../.." && pwd)
port=${PORT:-8080}
site=$(mkdir -p "${SITE:-$root/site}" && cd "${SITE:-$root/site}" && pwd)
farm=${SP_FARM_FILE:-$site/farm.xml}
bash "$(dirname "$0")/stop.sh" >/dev/null 2>&1 || true

[ "${NO_BUILD:-}" = 1 ] || dotnet build "$root/Talnevan.sln" -nologo -v q >/dev/null

# The hive: every part's src/12 (007's pages are its src/Layouts), then the stand-in's own pages.
rm -rf "$site/12" "$site/bin" "$site/_layouts" "$site/_admin" "$site/_controltemplates"
mkdir -p "$site/12/TEMPLATE/LAYOUTS" "$site/12/TEMPLATE/ADMIN" "$site/12/TEMPLATE/CONTROLTEMPLATES" "$site/12/Resources" "$site/bin" "$site/App_GlobalResources"
for part in "$root"/0*_*/; do
  [ -d "$part/src/12" ] && cp -r "$part/src/12/." "$site/12/"
done
cp -r "$root/007_TalnevanConfigurationDocLibSP/src/Layouts/." "$site/12/TEMPLATE/LAYOUTS/"
cp "$root"/007_TalnevanConfigurationDocLibSP/src/Resources/*.resx "$site/12/Resources/"
find "$site/12" -name '*.cs' -delete
cp -r "$root/stubs/site/12/." "$site/12/"
ln -s 12/TEMPLATE/LAYOUTS "$site/_layouts"
ln -s 12/TEMPLATE/ADMIN "$site/_admin"
ln -s 12/TEMPLATE/CONTROLTEMPLATES "$site/_controltemplates"
cp "$root"/stubs/site/web.config "$root"/stubs/site/default.aspx "$site/"
# The application's global resources, as SharePoint deploys a solution's resources into them.
cp "$root"/007_TalnevanConfigurationDocLibSP/src/Resources/*.resx "$site/App_GlobalResources/"
find "$root" -path "$root/tests" -prune -o -path '*/bin/Debug/*.dll' -print | xargs -I{} cp {} "$site/bin/"
mkdir -p "$site/12/BIN" && cp "$root"/stubs/Stsadm/bin/Debug/* "$site/12/BIN/"

# The farm file, and the search applications folder the registry names.
if [ ! -f "$farm" ]; then
  sed -e "s#\"USER\"#\"$(id -un)\"#" -e "s#\"SITE\"#\"$site\"#" -e "s#=SITE/#=$site/#" -e "s#127.0.0.1:8080#127.0.0.1:$port#g" "$root/stubs/farm.xml" > "$farm"
fi
mkdir -p "$site/searchapps" && cp -rn "$root/stubs/searchapps/." "$site/searchapps/"
# The sample database that the sample farm's BdcWss column reads through OleDb.
[ -f "$site/clientes.db" ] || python3 -c 'import sqlite3, sys
db = sqlite3.connect(sys.argv[1]); db.execute("CREATE TABLE Clientes (Id INTEGER PRIMARY KEY, Nombre TEXT)")
db.executemany("INSERT INTO Clientes (Nombre) VALUES (?)", [("Ana Ruiz",), ("Luis Gil",), ("Eva Sanz",)]); db.commit()' "$site/clientes.db"
csharp -e 'var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\12.0"); k.SetValue("SharePoint", "Installed"); k.Close();
k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office Server\12.0\Search\Global\Gathering Manager"); k.SetValue("DefaultApplicationsPath", "'"$site/searchapps/"'"); k.Close();' >/dev/null

# FastCGI on the next port, nginx in front.
cat > "$site/nginx.conf" <<CONF
worker_processes 1;
pid $site/nginx.pid;
error_log $site/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $site/.nginx;
  include /etc/nginx/mime.types;
  server {
    listen 127.0.0.1:$port;
    root $site;
    index default.aspx;
    charset utf-8;
    client_max_body_size 20m;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$((port + 1));
    }
  }
}
CONF
mkdir -p "$site/.nginx"
cd "$site"
MONO_IOMAP=all SP_FARM_FILE="$farm" SP_HIVE="$site/12" nohup fastcgi-mono-server4 \
  /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) /loglevels=Error > "$site/fastcgi.log" 2>&1 &
echo $! > "$site/fastcgi.pid"
nginx -c "$site/nginx.conf" -p "$site" -g 'daemon on;' 2>/dev/null
for i in $(seq 1 60); do
  curl -sf -o /dev/null "http://127.0.0.1:$port/_layouts/settings.aspx" && break
  sleep 1
done
echo "Site at http://127.0.0.1:$port/ (farm file $farm)"
