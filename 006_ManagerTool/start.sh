#!/usr/bin/env bash
# Starts the System Configuration Program (ManagerTool.exe) under Xvfb, with everything it reaches on this machine:
#   006_ManagerTool/start.sh <state dir>          (ends when the program ends; then the services are stopped)
# In <state dir> it keeps a private Mono registry (registry/) seeded on first start with
#   HKLM SOFTWARE\Minoza\ODMSR6\Install                         Language = ENU
#   HKLM SOFTWARE\Minoza\ODMSR6\System Configuration Program\Install\UserInformation   UserName, CompanyName (About)
#   HKLM SOFTWARE\Minoza\ODMSR6\System Configuration Program\Repository\1   a folder repository (<state dir>/repo)
#   HKLM SOFTWARE\Minoza\ODMSR6\System Configuration Program\Repository\2   the Repository Service at 127.0.0.1:<port>
#   HKLM Software\Minoza\ODMSR6\Repository Service               the service's port and folders (<state dir>/rs)
# and starts the Repository Service (001 + 005) under mono-service and the update server stand-in
# (stubs/UpdateServer, python3 http.server) on free ports. With DISPLAY set the program opens there instead of in Xvfb.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/.." && pwd)
state=$(mkdir -p "${1:?usage: start.sh <state dir>}" && cd "$1" && pwd)
bin=$here/bin/Debug/net48
rsexe=$root/001_MinozaDSSRepositoryServiceServic/bin/Debug/net48/Minoza.DSS.RepositoryService.Service.exe

dotnet build -v q "$here/ManagerTool.csproj" >/dev/null
dotnet build -v q "$root/001_MinozaDSSRepositoryServiceServic/MinozaDSSRepositoryServiceService.csproj" >/dev/null

freeport() { python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }
value() { printf '<value name="%s"\ntype="%s">%s</value>\n' "$1" "$2" "$3"; }

reg=$state/registry/LocalMachine/software/minoza/odmsr6
if [ ! -d "$reg" ]; then
    rsport=$(freeport)
    mkdir -p "$state/repo" "$state/rs/profiles" "$state/rs/updater" "$reg/install" \
        "$reg/repository service/repository" "$reg/repository service/dcmrepository" \
        "$reg/system configuration program/repository/1" "$reg/system configuration program/repository/2" \
        "$reg/system configuration program/install/userinformation"
    { echo '<values>'; value Language string ENU; echo '</values>'; } > "$reg/install/values.xml"
    { echo '<values>'; value UserName string 'Jane Doe'; value CompanyName string 'Example Ltd.'; echo '</values>'; } \
        > "$reg/system configuration program/install/userinformation/values.xml"
    { echo '<values>'; value Port int "$rsport"; echo '</values>'; } > "$reg/repository service/values.xml"
    for k in repository dcmrepository; do
        { echo '<values>'; value ProfileRepositoryPath string "$state/rs/profiles"
          value UpdaterRepositoryPath string "$state/rs/updater"; echo '</values>'; } \
            > "$reg/repository service/$k/values.xml"
    done
    # Type (RepositoryType): 2 = folder repository (ODMS), 3 = Repository Service (ODMS_Service)
    { echo '<values>'; value Type int 2; value Name string Folder; value Path string "$state/repo"
      value Address string ''; value Port int 0; value Interval int 600; echo '</values>'; } \
        > "$reg/system configuration program/repository/1/values.xml"
    { echo '<values>'; value Type int 3; value Name string Service; value Path string ''
      value Address string 127.0.0.1; value Port int "$rsport"; value Interval int 600; echo '</values>'; } \
        > "$reg/system configuration program/repository/2/values.xml"
fi

export MONO_IOMAP=all MONO_REGISTRY_PATH=$state/registry
rm -f "$state/rs.lock"
mono-service -d:"$state/rs" -l:"$state/rs.lock" "$rsexe"
webport=$(freeport)
"$root/stubs/UpdateServer/make-update-site.sh" "$state/site" "$webport" "$bin" >/dev/null
python3 -m http.server "$webport" --bind 127.0.0.1 --directory "$state/site" >"$state/site.log" 2>&1 &
web=$!
trap 'kill $web 2>/dev/null || true; [ -f "$state/rs.lock" ] && kill $(cat "$state/rs.lock") 2>/dev/null || true' EXIT
echo "Repository Service: 127.0.0.1:$(sed -n 's/.*type="int">\([0-9]*\)<.*/\1/p' "$reg/repository service/values.xml"), update server: 127.0.0.1:$webport"

cd "$bin"
if [ -n "${DISPLAY:-}" ]; then
    mono ManagerTool.exe
else
    xvfb-run -a mono ManagerTool.exe
fi
