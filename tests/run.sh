#!/usr/bin/env bash
# Builds DalbeVan-Mail.exe, then runs it with mono in fresh folders laid out as the ZIP is,
# with stubs/runtime and an app/ script of each case's own.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/DalbeVan-Mail.csproj" -nologo -v q >/dev/null || { echo "build failed"; exit 1; }
passed=0 failed=0
# $1: the script's name in app/, or nothing for no app/; the script's text on standard input
lay_out() {
  dir=$(mktemp -d)/"with space"
  mkdir -p "$dir"
  cp "$root/bin/Debug/net48/DalbeVan-Mail.exe" "$dir/"
  cp -r "$root/stubs/runtime" "$dir/"
  if [[ -n $1 ]]; then mkdir "$dir/app" && cat >"$dir/app/$1"; fi
}
report() { if eval "$2"; then echo "PASS $1"; ((passed++)); else echo "FAIL $1"; ((failed++)); fi; }

lay_out portable_check.py <<'PY'
import os, sys
print("out line"); print("err line" * 20000, file=sys.stderr)
print(sys.flags.isolated, os.getcwd(), os.environ.get("PYTHONPATH"), file=open("seen", "w"))
sys.exit(3)
PY
data=$(mktemp -d)
PYTHONPATH=/elsewhere LOCALAPPDATA=$data timeout 60 mono "$dir/DalbeVan-Mail.exe" --check-runtime; code=$?
log=$data/MelviNiaMail/portable-runtime-check.txt
report "check hands on the exit code and logs both streams, however long" \
  '[[ $code == 3 && $(cat "$log") == "out line"*"err line"* && $(cat "$dir/app/seen") == "1 $dir/app None" ]]'

lay_out launch_client.py <<'PY'
import os, sys
print(sys.flags.isolated, os.getcwd(), os.environ["TCL_LIBRARY"], os.environ["TK_LIBRARY"], file=open("seen", "w"))
PY
mono "$dir/DalbeVan-Mail.exe"; code=$?
for _ in {1..50}; do [[ -s $dir/app/seen ]] && break; sleep 0.1; done
report "start runs the client isolated in app/ with the bundled Tcl/Tk" \
  '[[ $code == 0 && $(cat "$dir/app/seen" 2>/dev/null) == "1 $dir/app $dir/runtime/tcl/tcl8.6 $dir/runtime/tcl/tk8.6" ]]'

lay_out ""
data=$(mktemp -d)
LOCALAPPDATA=$data mono "$dir/DalbeVan-Mail.exe" --check-runtime; code=$?
report "check of an incomplete folder exits 1 and writes no log" '[[ $code == 1 && ! -e $data/MelviNiaMail ]]'

echo "$passed passed, $failed failed"
((failed == 0))
