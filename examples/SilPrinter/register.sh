#!/bin/sh
# Writes the install path that SilPrinter reads, HKLM\Software\ZALVAREN\ZALVARENDTM2 "Path",
# into Mono's file-based registry. The folder named holds language/ and Bitmaps/.
# Usage: sh examples/SilPrinter/register.sh [install folder] (default: examples/install)
dir=$(cd "${1:-$(dirname "$0")/../install}" && pwd)
key=/etc/mono/registry/LocalMachine/software/zalvaren/zalvarendtm2
mkdir -p "$key"
printf '<values>\n<value name="Path"\ntype="string">%s</value>\n</values>\n' "$dir" > "$key/values.xml"
echo "HKLM\\Software\\ZALVAREN\\ZALVARENDTM2 Path = $dir"
