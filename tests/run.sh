#!/usr/bin/env bash
# End-to-end tests of the launcher's jobs: each case runs the real OdinLauncher.exe under Mono against the
# local servers of stubs/start.sh, answers its dialogs, and checks what the run left.
cd "$(dirname "$0")/.." || exit 1
dotnet build OdinLauncher.slnx -nologo -v q || exit 1
. stubs/start.sh
set +e
install_packages && start_servers && publish_remote || exit 1
L=$WORK/test/launcher
I=$WORK/test/install
IMPORTED="/etc/mono/registry/LocalMachine/software/odin settings/values.xml"
passed=0
failed=0

check()
{
    if eval "$2"; then
        passed=$((passed + 1))
        echo "ok   $1"
    else
        failed=$((failed + 1))
        echo "FAIL $1"
    fi
}

logged()
{
    grep -q -- "$1" "$L"/LauncherLogs/*.txt
}

# launch <Yes|No>: runs the launcher in its folder, clicks OK on its messages and the answer on its questions.
launch()
{
    rm -rf "$L/LauncherLogs" "$IMPORTED" "$I/started.txt"
    (cd "$L" && exec timeout 180 mono OdinLauncher.exe > output.txt 2>&1) &
    local pid=$! button
    while kill -0 $pid 2> /dev/null; do
        for button in $(xdotool search --onlyvisible --name "^(OK|$1)\$" 2> /dev/null); do
            xdotool mousemove --window "$button" 5 5 click 1 2> /dev/null
        done
        sleep 0.5
    done
}

# fresh <launcher type> [exe name] [registry key]
fresh()
{
    new_install "$I" "${@:2}"
    new_launcher "$L"
    set_config "$L" LauncherType "$1"
}

fresh DIET
launch Yes
check "start: the client starts from the install the registry names" 'grep -q "OdinDiet.exe started" "$I/started.txt"'
check "member settings from S3, and Config.json keeps SourceType S3" \
    'grep -q "\"SourceType\":\"S3\"" "$L/MemberConfig.json" && grep -q "\"SourceType\":\"S3\"" "$L/Config.json"'
check "launcher self-update: NewLauncher holds Launcher.zip's files and the batch ran" \
    '[ -f "$I/NewLauncher/OdinLauncher.exe" ] && grep -q "update batch ran" "$I/batch.txt"'
check "the day's data: the four zips' files stand unzipped" \
    '[ -f "$I/Masters/NSECM.txt" ] && [ -f "$I/ErrorCodes/ErrorCodes.txt" ] && [ -f "$I/BhavCopy/BhavCopy.csv" ] && [ -f "$I/Misc.txt" ]'
check "client update on Yes: the backup holds the replaced files as they were, the install the new ones" \
    'logged "Exe Version Need to update :True" && unzip -p "$I"/Backup/DIET_*.zip Client.txt | grep -q "^1.0.0.0.1$" && grep -q "^1.0.0.0.2$" "$I/Client.txt"'
check "start the client: the .reg file's values are in the registry" 'grep -q "$I/OdinDiet32.reg" "$IMPORTED"'

launch Yes
check "a second run the same day downloads no data, and equal five-part versions ask nothing" \
    'logged "Masterzip updateFalse" && ! logged "Master Files Downloaded" && logged "Exe Version Need to update :False"'
touch -d yesterday "$I/Masters/Masters.zip"
launch Yes
check "a Masters.zip older than today is downloaded again" 'logged "Master Files Downloaded"'

fresh DIET
set_config "$L" SourceType SFTP
launch No
check "member settings and the data from SFTP" \
    'grep -q "\"SourceType\":\"SFTP\"" "$L/MemberConfig.json" && [ -f "$I/Masters/NSECM.txt" ]'
check "client update on No: the install is unchanged, and its Version.json keeps the installed version" \
    'logged "User skipped the update exe" && grep -q "^1.0.0.0.1$" "$I/Client.txt" && [ -z "$(ls "$I/Backup")" ] &&
    grep -q "\"Diet\":{\"version\":\"1.0.0.0.1\"" "$I/Version.json"'

Z=$WORK/sftp/ODIN/Diet/OdinDiet.zip
cp "$Z" "$WORK/OdinDiet.zip"
python3 -c 'import sys, zipfile; zipfile.ZipFile(sys.argv[1], "a").writestr("Plugins/Chart.dll", "chart")' "$Z"
fresh DIET
set_config "$L" SourceType SFTP
launch Yes
check "client update whose zip fails to unzip: the failure is logged and Version.json keeps the installed version" \
    'logged "FUNCTION NAME :- UnZipFile" && grep -q "\"Diet\":{\"version\":\"1.0.0.0.1\"" "$I/Version.json"'
mv "$WORK/OdinDiet.zip" "$Z"

fresh DIET
AWS_ENDPOINT_URL_S3=http://127.0.0.1:1 launch Yes
check "S3 unreachable: the connectivity failure is told and the installed client starts once" \
    'logged "FUNCTION NAME :- S3download" && [ "$(cat "$I/started.txt")" = "OdinDiet.exe started" ] && [ ! -f "$L/MemberConfig.json" ]'

fresh DIET
rm "$L/regedit.exe"
launch Yes &
for i in $(seq 120); do logged "FUNCTION NAME :- Startexe" 2> /dev/null && break; sleep 1; done
sleep 1
check "start the client without regedit.exe: the error is told once and the launcher does not try again" \
    '[ "$(grep -c "FUNCTION NAME :- Startexe" "$L"/LauncherLogs/*.txt)" -eq 1 ]'
pkill -f "mono OdinLauncher.exe"
wait $!

fresh DIET
rm "$L/Config.json"
launch Yes
check "start without Config.json: the error is shown and no client starts" \
    'logged "jsondata not loaded" && [ ! -f "$I/started.txt" ]'

I=$WORK/test/install2
fresh DIET OdinDiet64.exe 'SOFTWARE\Odin64\ODIN DietClient\Application'
set_config "$L" DIET OdinDiet64.exe
set_config "$L" Reg64Path 'SOFTWARE\\\\Odin64'
launch No
check "an exe name with 64 takes Reg64Path and the 64.reg file" \
    'grep -q "OdinDiet64.exe started" "$I/started.txt" && grep -q "$I/OdinDiet64.reg" "$IMPORTED"'

fresh TWS OdinTWS.exe 'SOFTWARE\ODIN Client\Application'
launch Yes
check "TWS takes its own registry path and its own Version.json entry" \
    'grep -q "OdinTWS.exe started" "$I/started.txt" && logged "Exe Version Need to update :False"'

echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
