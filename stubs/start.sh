#!/bin/sh
# Plays the installation around the hook: writes the registry values (Mono keeps them under
# MONO_REGISTRY_PATH) and LocalVault.ini, creates a repository whose post-commit runs the built
# Hooks.exe, then runs the event-service stand-in in the foreground (not when NO_SERVICE is set).
# Usage: stubs/start.sh [FOLDER [EDS-URL]]
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
dir=$(mkdir -p "${1:-/tmp/hook-demo}" && cd "${1:-/tmp/hook-demo}" && pwd)
url=${2:-http://localhost:8731/eds}
# The registry key as Program.cs names it, as a folder path in lower case.
key=$(sed -n 's/.*melnotroDxpKey = @"\(.*\)";/\1/p' "$root/src/Hooks/Program.cs" | tr 'A-Z\\' 'a-z/')
mkdir -p "$dir/registry/LocalMachine/software/$key" "$dir/install" "$dir/data"
cat > "$dir/registry/LocalMachine/software/$key/values.xml" <<XML
<values><value name="InstallPath" type="string">$dir/install</value><value name="DataBasePath" type="string">$dir/data</value></values>
XML
printf '[Services]\nEDSServiceURL=%s\n' "$url" > "$dir/install/LocalVault.ini"
[ -d "$dir/repo" ] || svnadmin create "$dir/repo"
# Subversion runs hooks with an empty environment.
cat > "$dir/repo/hooks/post-commit" <<HOOK
#!/bin/sh
PATH=/usr/bin:/bin MONO_REGISTRY_PATH="$dir/registry" exec mono "$root/src/Hooks/bin/Debug/net48/Hooks.exe" "\$@"
HOOK
chmod +x "$dir/repo/hooks/post-commit"
[ -n "$NO_SERVICE" ] || exec mono "$root/stubs/EventService/bin/Debug/net48/EventService.exe" "$url"
