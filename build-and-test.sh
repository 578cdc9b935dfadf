#!/usr/bin/env bash
# Builds Program.sln and runs every test under Mono; ends with a line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Program.sln -nologo -v q || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/Program.Tests/bin/Debug
xvfb-run -a mono "$runner" Program.Tests.dll -noshadow -xml ../../../../TestResults.xml | tee /tmp/xunit.out
rc=${PIPESTATUS[0]}
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('../../../../TestResults.xml').getroot().find('assembly')
total, failed, errors, skipped = (int(a.get(k, 0)) for k in ('total', 'failed', 'errors', 'skipped'))
print(f"{total - failed - skipped} passed, {failed + errors} failed")
PY
exit $rc
