#!/usr/bin/env bash
# Builds the wizard and its tests, then runs them under Mono and Xvfb.
set -e
cd "$(dirname "$0")"
bash setup.sh
dotnet build tests
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Debug/net48/AmazonWorkMailBackupWizard.Tests.dll -parallel none -noshadow
