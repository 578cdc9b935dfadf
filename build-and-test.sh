#!/usr/bin/env bash
# Builds Program.sln and runs every test under Mono; ends with a line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Program.sln -nologo -v q || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48"
cd tests/Program.Tests/bin/Debug
# The runner runs from the test folder in its own domain (Mono can crash unloading a second one),
# with the test assembly's config (binding redirects, settings) as its own.
cp "$runner"/xunit.console.exe "$runner"/xunit.runner.*.dll .
cp Program.Tests.dll.config xunit.console.exe.config
rm -f TestResults.xml
xvfb-run -a mono xunit.console.exe Program.Tests.dll -noshadow -noappdomain -xml TestResults.xml
python3 - <<'PY'
import os, sys
import xml.etree.ElementTree as ET
if not os.path.exists('TestResults.xml'):
    print("0 passed, 1 failed (the test run did not finish)")
    sys.exit(1)
a = ET.parse('TestResults.xml').getroot().find('assembly')
total, failed, errors, skipped = (int(a.get(k, 0)) for k in ('total', 'failed', 'errors', 'skipped'))
print(f"{total - failed - skipped} passed, {failed + errors} failed")
sys.exit(1 if failed + errors else 0)
PY
