#!/usr/bin/env bash
# Builds the module, serves a copy of web/ with the test-only Global.asax under fastcgi-mono-server4
# behind nginx through ./start, and checks the module's jobs with curl.
set -u
cd "$(dirname "$0")/.."
dotnet build src/sysBase.csproj -nologo -v q || exit 1
tmp=$(mktemp -d)
cp -r web/. tests/Global.asax "$tmp"
trap 'kill $(cat "$tmp/fastcgi.pid" "$tmp/nginx.pid"); rm -rf "$tmp"' EXIT
./start "$tmp" > /dev/null || exit 1
site=http://127.0.0.1:8080
curl -s --retry 60 --retry-delay 1 --retry-connrefused $site/ > /dev/null

passed=0; failed=0
# expect NAME OUTPUT LINE...: passes when each LINE stands whole in OUTPUT.
expect()
{
    local name=$1 out=$2 line; shift 2
    for line in "$@"; do
        if ! grep -qxF -- "$line" <<< "$out"; then
            echo "FAIL $name: no line '$line' in:"; echo "$out"; failed=$((failed + 1)); return
        fi
    done
    echo "ok   $name"; passed=$((passed + 1))
}
get() { curl -s -w 'status=%{http_code}\n' "$@"; }
page='<p>This site is not registered.</p>'

# 1. The licence gate: the stand-in refuses, so every path is served NotRegister.aspx in place.
for path in /Default.aspx /some/page.html; do
    expect "gate rewrites $path" "$(get $site$path)" status=200 "$page" path=/NotRegister.aspx
done

# 2. Roles from the forms ticket's user data, split at commas.
cookie=$(curl -s "$site/?ticket=admin,editor" | head -n 1)
expect "roles from the ticket" "$(get -b "$cookie" $site/Default.aspx)" \
    status=200 "$page" user=bob admin=True editor=True guest=False

# 3. No ticket: nobody is signed in, and the gate still answers.
expect "no cookie" "$(get $site/Default.aspx)" status=200 "$page" user= admin=False
expect "cookie that is no ticket" "$(get -b .MONOAUTH=abcd1234 $site/Default.aspx)" status=200 "$page" user= admin=False

echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
