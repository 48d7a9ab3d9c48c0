#!/usr/bin/env bash
# Installs what is missing (apt-get, when run as root), builds every part and stand-in, runs every test
# under Mono and ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")"

packages="mono-complete libsqlite3-0 xvfb socat unixodbc unixodbc-dev libsqliteodbc python3-aiosmtpd sqlite3"
missing=""
for package in $packages; do
  dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
  if [ "$(id -u)" = 0 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends $missing >/dev/null || exit 1
  else
    echo "missing Debian packages:$missing (run as root to install them)"; exit 1
  fi
fi

# the C stand-ins (stubs/*/Makefile)
for makefile in stubs/*/Makefile; do
  [ -f "$makefile" ] && { make -s -C "$(dirname "$makefile")" || exit 1; }
done

# the WinForms tests and programs need a display
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :77 -screen 0 1280x1024x24 >/dev/null 2>&1 &
  xvfb=$!
  trap 'kill $xvfb 2>/dev/null' EXIT
  export DISPLAY=:77
  sleep 1
fi

export MONO_IOMAP=all
dotnet build nsSystem.sln -c Release -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }

log=$(mktemp)
dotnet test tests/Tests.csproj -c Release --no-build -nologo 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | tail -1 | grep -oE '[0-9]+$')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | tail -1 | grep -oE '[0-9]+$')
[ -n "$passed$failed" ] || status=1
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status
