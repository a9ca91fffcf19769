#!/bin/sh
# Writes the install path that SilPrinter reads, HKLM\Software\ZALVAREN\ZALVARENDTM2 "Path",
# into Mono's file-based registry; the folder named holds language/ and Bitmaps/. Where the user
# has no HKCU\Software\ZALVAREN\ZALVARENDTM2 key yet, its "language" is set to 1033 (English).
# Usage: sh examples/SilPrinter/register.sh [install folder] (default: examples/install)
dir=$(cd "${1:-$(dirname "$0")/../install}" && pwd)
key=/etc/mono/registry/LocalMachine/software/zalvaren/zalvarendtm2
mkdir -p "$key"
printf '<values>\n<value name="Path"\ntype="string">%s</value>\n</values>\n' "$dir" > "$key/values.xml"
echo "HKLM\\Software\\ZALVAREN\\ZALVARENDTM2 Path = $dir"
user=$HOME/.mono/registry/CurrentUser/software/zalvaren/zalvarendtm2
if [ ! -f "$user/values.xml" ]; then
	mkdir -p "$user"
	printf '<values>\n<value name="language"\ntype="string">1033</value>\n</values>\n' > "$user/values.xml"
	echo "HKCU\\Software\\ZALVAREN\\ZALVARENDTM2 language = 1033"
fi
