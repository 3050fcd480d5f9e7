#!/usr/bin/env bash
# Update server stand-in (for 006_ManagerTool's net update): lays out the update lists and module files of
# stubs/UpdateServer/site in SITE_DIR for http://127.0.0.1:PORT, and writes the olservice.dat that points
# ManagerTool at them into MANAGERTOOL_DIR/UpdateService/ (the folder of ManagerTool.exe), if given.
# Module files are made here: software modules are cabinets (gcab) holding setup.exe, the ODMS one also the .msi
# that wixl builds from ODMS_R6_DMTM.wxs beside this script; firmware modules are plain files.
# Serve it with: python3 -m http.server PORT --bind 127.0.0.1 --directory SITE_DIR
# Needs: gcab, wixl (Debian packages gcab, wixl).
set -euo pipefail
if [ $# -lt 2 ]; then
    echo "usage: $0 SITE_DIR PORT [MANAGERTOOL_DIR]" >&2
    exit 2
fi
site="$1"; port="$2"; mtdir="${3:-}"
here="$(cd "$(dirname "$0")" && pwd)"
base="http://127.0.0.1:$port"

mkdir -p "$site"
cp -r "$here/site/." "$site/"
work="$(mktemp -d)"
trap 'rm -rf "$work"' EXIT
for name in ODMS_R6_DMTM_6.9.0 ManagerTool_99.0.0 DSSPlayerPro_5.9.0; do
    # the installer: it notes its start, with its arguments, in setup.log beside itself
    printf '#!/bin/sh\necho "%s installer (update server stand-in) $*" >> "$(dirname "$0")/setup.log"\n' "$name" > "$work/setup.exe"
    files=setup.exe
    if [ "$name" = ODMS_R6_DMTM_6.9.0 ]; then
        echo "Dictation Module" > "$work/DictationModule.txt"
        echo "Transcription Module" > "$work/TranscriptionModule.txt"
        (cd "$work" && wixl -o ODMS_R6_DMTM.msi "$here/ODMS_R6_DMTM.wxs")
        files="setup.exe ODMS_R6_DMTM.msi"
    fi
    (cd "$work" && gcab -c -n "$site/software/$name.cab" $files)
done
for name in DS7000_2.1.0 DS3500_1.5.0; do
    printf 'firmware image %s (update server stand-in)\n' "$name" > "$site/firmware/$name.exe"
done

for xml in software_update.xml firmware_update.xml; do
    # fill in the address and the size of every module file
    python3 - "$site" "$xml" "$base" <<'PY'
import os, re, sys
site, xml, base = sys.argv[1:4]
path = os.path.join(site, xml)
text = open(path, encoding="utf-8").read().replace("@BASE_URL@", base)
def size(m):
    for sub in ("software", "firmware"):
        f = os.path.join(site, sub, m.group(1))
        if os.path.exists(f):
            return str(os.path.getsize(f))
    raise SystemExit("missing module file " + m.group(1))
text = re.sub(r"@SIZE:([^@]+)@", size, text)
open(path, "w", encoding="utf-8").write(text)
PY
done

if [ -n "$mtdir" ]; then
    mkdir -p "$mtdir/UpdateService"
    cat > "$mtdir/UpdateService/olservice.dat" <<XML
<?xml version="1.0" encoding="utf-8"?>
<services>
  <dss_service_info>
    <software_update_info><url>$base/software_update.xml</url></software_update_info>
    <firmware_update_info><url>$base/firmware_update.xml</url></firmware_update_info>
  </dss_service_info>
</services>
XML
fi
echo "update site in $site for $base"
