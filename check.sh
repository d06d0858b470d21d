#!/usr/bin/env bash
# Builds everything and runs all the tests under Mono, on a temporary Mono registry.
set -e
cd "$(dirname "$0")"
dotnet build Cyvebex.sln -nologo -v q
RUNNER="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe"
export LD_LIBRARY_PATH="$PWD/bin" MONO_IOMAP=all MONO_REGISTRY_PATH="$(mktemp -d)" HOME="$(mktemp -d)"
xvfb-run -a mono "$RUNNER" tests/bin/Cyvebex.Tests.dll -parallel none -noshadow
