#!/bin/bash
# Starts a separate instance on a fresh database, runs the tests against it over HTTP, and stops it.
cd "$(dirname "$0")"
export BRINOVEL_PORT=${BRINOVEL_TEST_PORT:-8180} BRINOVEL_DB=${BRINOVEL_TEST_DB:-brinovel_test} BRINOVEL_FRESH=1
./stop.sh
./start.sh || exit 1
BRINOVEL_URL=http://127.0.0.1:$BRINOVEL_PORT/ dotnet test tests/Brinovel.Tests.csproj -nologo "$@"
status=$?
./stop.sh
exit $status
