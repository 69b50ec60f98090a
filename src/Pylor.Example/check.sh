#!/usr/bin/env bash
# End-to-end check of AccessControlAttribute: serves the example site with run.sh, signs in
# bob (Members) and alice (Admins), and checks what each, and an anonymous user, may reach.
site=$(cd "$(dirname "$0")" && pwd)
base=http://127.0.0.1:8080
work=$(mktemp -d)
bash "$site/run.sh" > "$work/run.log" 2>&1 &
server=$!
trap 'kill $server; wait $server; rm -rf "$work"' EXIT
for i in $(seq 300); do
    curl -s -o /dev/null "$base/" && break
    sleep 1
done

passed=0
failed=0
expect() {
    if [ "$2" = "$3" ]; then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAIL: $1: expected '$3', got '$2'"
    fi
}
request() {
    curl -s -b "$work/$1" -c "$work/$1" -o "$work/page" -w '%{http_code}' "${@:2}"
}
forbidden() {
    grep -qF "Forbidden access: &quot;$1&quot; to &quot;$2&quot;" "$work/page" && echo "$1 to $2"
}

expect "wrong password" "$(request bob -d 'user=bob&password=wrong' "$base/Account/LogOn")" 403
expect "bob signs in" "$(request bob -d 'user=bob&password=bob-secret' "$base/Account/LogOn")" 200
expect "alice signs in" "$(request alice -d 'user=alice&password=alice-secret' "$base/Account/LogOn")" 200
expect "anonymous Admin" "$(request anonymous "$base/Home/Admin")" 500
expect "anonymous Admin message" "$(forbidden '' 'Pylor.Example.HomeController.Admin()')" \
    " to Pylor.Example.HomeController.Admin()"
request bob "$base/Home/Index" > /dev/null
expect "bob's Index" "$(cat "$work/page")" "Welcome, bob"
expect "bob's Admin" "$(request bob "$base/Home/Admin")" 500
expect "bob's Admin message" "$(forbidden bob 'Pylor.Example.HomeController.Admin()')" \
    "bob to Pylor.Example.HomeController.Admin()"
request bob "$base/Home/Report?year=2010&format=a%20%3C%20b%20%26%20c" > /dev/null
expect "bob's Report" "$(cat "$work/page")" "Report 2010 as a &lt; b &amp; c, bob"
request alice "$base/Home/Admin" > /dev/null
expect "alice's Admin" "$(cat "$work/page")" "Administration, alice"
expect "alice's Report" "$(request alice "$base/Home/Report?year=2010&format=pdf")" 500
expect "alice's Report message" "$(forbidden alice 'Pylor.Example.HomeController.Report(year,format)')" \
    "alice to Pylor.Example.HomeController.Report(year,format)"

[ $failed = 0 ] || cat "$work/run.log"
echo "end-to-end: $passed passed, $failed failed"
[ $failed = 0 ]
