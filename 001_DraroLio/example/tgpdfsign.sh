#!/usr/bin/env bash
# Starts the example host under Mono. TemplateFont loads C:/Windows/Fonts/simsun.ttc, which off
# Windows is relative to the working directory: this lays it there first, as a link to Debian's
# fonts-wqy-zenhei collection (the stand-in for the Windows font folder).
set -e
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p C:/Windows/Fonts
ln -sf /usr/share/fonts/truetype/wqy/wqy-zenhei.ttc C:/Windows/Fonts/simsun.ttc
TEMP=${TEMP:-/tmp} MONO_IOMAP=all exec mono "$here/bin/Debug/net48/DraroLio.Example.exe" "$@"
