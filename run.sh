#!/usr/bin/env bash
# Builds the project and the native stand-ins, then runs what the first argument names:
#   test                        the tests, under Xvfb, with a fresh home folder and Mono registry
#   host [CHECK NAME...]        the host example
#   store-server PORT METHODS   the store server stand-in
#   branding-demo               the branding example, under Xvfb
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Security.sln -nologo -v quiet -clp:ErrorsOnly
make -s -C stubs/native
export LD_LIBRARY_PATH="$PWD/stubs/native/out${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
command=${1:-}
shift || true
case "$command" in
    test)
        runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
        home=$(mktemp -d)
        HOME=$home MONO_REGISTRY_PATH=$home/registry xvfb-run -a mono "$runner" \
            tests/Security.Tests/bin/Debug/net48/Security.Tests.dll -noshadow "$@" ;;
    host) exec mono examples/CheckerHost/bin/Debug/net48/CheckerHost.exe "$@" ;;
    store-server) exec mono stubs/StoreServer/bin/Debug/net48/StoreServer.exe "$@" ;;
    branding-demo) exec xvfb-run -a mono examples/BrandingDemo/bin/Debug/net48/BrandingDemo.exe ;;
    *) echo "usage: $0 test | host [CHECK NAME...] | store-server PORT METHODS | branding-demo" >&2; exit 2 ;;
esac
