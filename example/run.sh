#!/usr/bin/env bash
# Runs the example (after the README's build command): seeds a machine in a temporary folder (the Mono registry, the
# health check's Logs and guid folders), starts the HPASLService stand-in, runs the example and shows what the uploader
# stand-in received.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
bin=$here/bin/Debug/net48
machine=$(mktemp -d)
cp -r "$here/data/." "$machine/"
touch "$machine/HPCee.exe"

# reg KEY NAME=VALUE...: writes a key of HKLM\Software as Mono keeps it
reg() {
    local dir=$machine/registry/LocalMachine/software/$(echo "$1" | tr 'A-Z\\' 'a-z/')
    shift
    mkdir -p "$dir"
    { echo "<values>"; for pair in "$@"; do echo "<value name=\"${pair%%=*}\" type=\"string\">${pair#*=}</value>"; done; echo "</values>"; } > "$dir/values.xml"
}
reg 'MellaDor\HPActiveSupport' Version=8.8.34.31
reg 'MellaDor\HPActiveSupport\HPHC' "Path=$machine/hphc/" Download=Yes LastRun=12+1+2026+10+5+0
reg 'MellaDor\HPActiveSupport\Logs' "Path=$machine/logs/"
reg 'MellaDor\HPActiveSupport\GARRIRA' CIPOptin=1
reg 'MellaDor\HPActiveSupport\GARRIRA\Diags' "GARRIRAPath=$bin/"
reg 'MellaDor\HPSSF' Version=12.4.1.0
reg 'Velvito-Calmelix\SDPApp' "CeePath=$machine/HPCee.exe"

export MONO_IOMAP=all MONO_REGISTRY_PATH=$machine/registry HOME=$machine/home
export ProgramFiles="$machine/Program Files" programfiles="$machine/Program Files"
rm -rf "$bin/received" "$bin/GARRIRAReport.log"
mono "$here/../stubs/HPASLService/bin/Debug/net48/HPASLService.exe" &
service=$!
trap 'kill $service; rm -rf "$machine"' EXIT
sleep 2
mono "$bin/Example.exe"
for i in $(seq 50); do [ -s "$bin/GARRIRAReport.log" ] && break; sleep 0.2; done
echo "Uploader received: $(cat "$bin/GARRIRAReport.log")"
grep -ho '<element name="[A-Za-z]*"\|name="GUID" value="[^"]*"' "$bin"/received/*.cee | sed 's/^/  /'
