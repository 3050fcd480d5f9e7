#!/usr/bin/env bash
# Starts LAService.exe under mono-service with its state in one folder of this machine:
#   002_LAService/start.sh <state dir> [port]      stop: kill $(cat <state dir>/LAService.lock)
# On first start it seeds a private Mono registry (<state dir>/registry) with
# HKLM\SOFTWARE\MINOZA\ODMSR6\License Manager: ServerPort (the port given, else a free one),
# License\Path and Account\Path (<state dir>/data/WGLicense.xml, WGAccount.xml), Install\UserInformation
# UserName and CompanyName (shown by the console's About). Event log entries go to
# <state dir>/eventlog. LASERVICE_EXE overrides the program (default: the build output beside this script).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
exe=${LASERVICE_EXE:-$here/bin/Debug/net48/LAService.exe}
state=$(mkdir -p "${1:?usage: start.sh <state dir> [port]}" && cd "$1" && pwd)
reg=$state/registry/LocalMachine/software/minoza/odmsr6/license\ manager

if [ ! -d "$reg" ]; then
    port=${2:-$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')}
    mkdir -p "$reg/license" "$reg/account" "$reg/install/userinformation" "$state/data"
    printf '<values>\n<value name="ServerPort"\ntype="int">%s</value>\n</values>\n' "$port" > "$reg/values.xml"
    for k in license:WGLicense account:WGAccount; do
        printf '<values>\n<value name="Path"\ntype="string">%s</value>\n</values>\n' \
            "$state/data/${k#*:}.xml" > "$reg/${k%%:*}/values.xml"
    done
    printf '<values>\n<value name="UserName"\ntype="string">Jane Doe</value>\n<value name="CompanyName"\ntype="string">Example Ltd.</value>\n</values>\n' \
        > "$reg/install/userinformation/values.xml"
fi
mkdir -p "$state/eventlog"
sed -n 's/.*type="int">\([0-9]*\)<.*/LAService port: \1/p' "$reg/values.xml"
MONO_IOMAP=all MONO_REGISTRY_PATH="$state/registry" MONO_EVENTLOG_TYPE="local:$state/eventlog" \
    mono-service -d:"$state" -l:"$state/LAService.lock" "$exe"
