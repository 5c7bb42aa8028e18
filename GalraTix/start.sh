#!/bin/bash
# Builds the parts, lays out the installer's setup folder MelriLixFiles/ beside GalraTix.exe and runs it.
# The setup folder: 2022/x64/ the add-in assemblies (RevitAddPanel2022.dll, the ribbon panel of the larger
# program, is not in this tree: MelriLix.dll stands in under that name, so the .addin loads LinkManager),
# 2022/NCalc.dll, 2022/RenleDorRevitLinkRibbon2022.addin (template), MS_32x32.png, Revit libraries/.
set -eo pipefail
cd "$(dirname "$0")/.."
dotnet build RenleDorLink.slnx -v:q -nologo >/dev/null
bin=GalraTix/bin/Debug/net48
lib=MelriLix/bin/Debug/net48
setup=$bin/MelriLixFiles
rm -rf "$setup"; mkdir -p "$setup/2022/x64" "$setup/Revit libraries/Structural Columns" "$setup/Revit libraries/Structural Framing"
cp -r GalraTix/MelriLixFiles/. "$setup/"
cp "$lib/MelriLix.dll" "$lib/BelveVo.dll" "$setup/2022/x64/"
cp "$lib/TalvaTo.exe" "$setup/2022/x64/TalvaTo.dll"
cp "$lib/MelriLix.dll" "$setup/2022/x64/RevitAddPanel2022.dll"
cp "$lib/NCalc.dll" "$setup/2022/"
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then mono "$bin/GalraTix.exe"; else xvfb-run -a mono "$bin/GalraTix.exe"; fi
