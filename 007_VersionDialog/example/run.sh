#!/bin/sh
# Opens the version dialog (VersionForm) under Xvfb. Its language (HKLM SOFTWARE\Minoza\ODMSR6\Install
# Language) and user lines (...\System Configuration Program\Install\UserInformation) come from a Mono
# registry seeded in a temporary folder. Optional argument: a language code, passed on as 006 passes it.
set -e
cd "$(dirname "$0")"
dotnet build -v q VersionDialogExample.csproj >/dev/null
R=$(mktemp -d)
trap 'rm -rf "$R"' EXIT
K="$R/LocalMachine/software/minoza/odmsr6"
mkdir -p "$K/install" "$K/system configuration program/install/userinformation"
printf '<values>\n<value name="Language"\ntype="string">ENU</value>\n</values>\n' > "$K/install/values.xml"
printf '<values>\n<value name="UserName"\ntype="string">Jane Doe</value>\n<value name="CompanyName"\ntype="string">Example Ltd.</value>\n</values>\n' \
  > "$K/system configuration program/install/userinformation/values.xml"
MONO_IOMAP=all MONO_REGISTRY_PATH="$R" xvfb-run -a mono bin/Debug/net48/VersionDialogExample.exe "$@"
