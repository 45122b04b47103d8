#!/bin/sh
# Stand-in for the Windows Settings page that the shell opens for "ms-settings:windowsupdate".
# Under Mono that start runs an executable of that exact name found on PATH, so the start command
# and the tests link this script there under that name. It records the page it was asked to open
# in settings.txt in the stand-ins' folder (SMARTRECOVERY_STUBS, default $TMPDIR/SmartRecoveryStubs).
folder="${SMARTRECOVERY_STUBS:-${TMPDIR:-/tmp}/SmartRecoveryStubs}"
mkdir -p "$folder"
echo "$(basename "$0")" >> "$folder/settings.txt"
