#!/usr/bin/env bash
# Builds once, then runs the built tool as a user would on small trees made in a temporary folder.
cd "$(dirname "$0")/.."
t=$(mktemp -d); trap 'rm -rf "$t"' EXIT
dotnet build src -o "$t/bin" -nologo -v q >"$t/build.log" || { cat "$t/build.log"; exit 1; }
pass=0; fail=0
ok() { if [ $? = 0 ]; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; printf '%s\n' "$out"; fi; }
run() { out=$($pre dotnet "$t/bin/RemEmptyFolders.dll" "$@" 2>&1); rc=$?; }
# Empty leaves at several depths: a, b/c beside a file, d/e as d's only subfolder, f/g/h.
tree() { rm -rf "$t/x"; mkdir -p "$t/x/a" "$t/x/b/c" "$t/x/d/e" "$t/x/f/g/h"; echo hi >"$t/x/b/file.txt"; }
whole() { [ -d "$t/x/a" ] && [ -d "$t/x/b/c" ] && [ -d "$t/x/d/e" ] && [ -d "$t/x/f/g/h" ]; }

tree; run "$t/x"
[ $rc = 0 ] && [ ! -e "$t/x/a" ] && [ ! -e "$t/x/b/c" ] && [ ! -e "$t/x/d/e" ] && [ ! -e "$t/x/f/g/h" ] \
  && [ -f "$t/x/b/file.txt" ] && [ -d "$t/x/d" ] && [ -d "$t/x/f/g" ] \
  && [ "$(grep '^Empty folder: ' <<<"$out" | LC_ALL=C sort)" = "$(printf "Empty folder: $t/x/%s\n" a b/c d/e f/g/h)" ] \
  && grep -qx 'Number of folders processed: 8' <<<"$out" && grep -qx 'Number of Empty folders: 4' <<<"$out"
ok "delete mode removes only the empty leaves"

tree; run "$t/x" -r "$t/r.txt"
[ $rc = 0 ] && whole && [ "$(grep -c '^Empty folder: ' <<<"$out")" = 4 ] \
  && [ "$(iconv -f UTF-16LE -t UTF-8 "$t/r.txt")" = "$out" ]
ok "report mode deletes nothing and writes the console lines as UTF-16"

# As root only a dropped capability keeps a folder with no permissions from being listed.
tree; mkdir -p "$t/x/locked/in"; chmod 000 "$t/x/locked"
pre="setpriv --bounding-set=-dac_override,-dac_read_search" run "$t/x" -r "$t/r3.txt"
[ $rc = 0 ] && grep -qx "Access to the path '$t/x/locked' is denied." <<<"$out" && grep -qx 'Number of Empty folders: 4' <<<"$out"
ok "a folder that cannot be listed is logged and the scan goes on"

tree; run "$t/x" -x "$t/r2.txt"
[ $rc = 0 ] && [ ! -e "$t/x/a" ] && [ ! -e "$t/r2.txt" ]
ok "a second argument other than -r means delete mode"

tree; run; none=$rc$out; run "$t/x" -r
[ "$none" = "255$out" ] && [ $rc = 255 ] && grep -q '^Incorrect command line parameters' <<<"$out" && whole
ok "a wrong argument count prints the usage and exits 255"

tree; run "$t/x" -r "$t/no/such/r.txt"
[ $rc = 255 ] && grep -q "$t/no/such/r.txt" <<<"$out" && ! grep -q 'Unhandled exception' <<<"$out" && whole
ok "a report file that cannot be created exits 255 cleanly"

echo "$pass passed, $fail failed"
[ $fail = 0 ]
