#!/usr/bin/env bash
# Stands in for Windows and the launcher's servers on this machine, then starts the launcher.
# Run as root from a built checkout: bash stubs/start.sh [S3|SFTP]   (the SourceType of Config.json)
# It installs the packages, starts S3 (s3rver) and SFTP (sshd) on 127.0.0.1 with a sample remote tree,
# makes a fresh install folder that the registry names, and starts OdinLauncher.exe under Mono.
# The tests source it for the same steps.
set -e
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
WORK=${ODIN_WORK:-/tmp/odin}
BIN=$ROOT/src/OdinLauncher_1/bin/Debug/net48
STUBS=$ROOT/stubs
S3_PORT=4568
SFTP_PORT=2222
SFTP_PASSWORD=odin-sftp
export MONO_IOMAP=all AWS_ENDPOINT_URL_S3=http://127.0.0.1:$S3_PORT

install_packages()
{
    local packages="mono-complete xvfb xdotool openssh-server"
    command -v aws > /dev/null || packages="$packages awscli"
    dpkg -s $packages > /dev/null 2>&1 || { apt-get update -qq && apt-get install -y -qq $packages > /dev/null; }
    [ -d "$STUBS/node_modules/s3rver" ] || npm ci --prefix "$STUBS" --no-audit --no-fund > /dev/null
}

listening()
{
    (exec 3<> "/dev/tcp/127.0.0.1/$1") 2> /dev/null
}

# Base64 of AES-256-CBC under the key and IV that DecryptString holds.
encrypt()
{
    printf '%s' "$1" | openssl enc -aes-256-cbc -K "$(hex '<AES-256-KEY-32-CHARACTERS-HERE>')" -iv "$(hex '<AES-IV-16CHARS>')" -base64 -A
}

hex()
{
    printf '%s' "$1" | od -An -tx1 | tr -d ' \n'
}

start_servers()
{
    mkdir -p "$WORK/sftp" "$WORK/s3"
    if ! listening $S3_PORT; then
        "$STUBS/node_modules/.bin/s3rver" -d "$WORK/s3" -a 127.0.0.1 -p $S3_PORT -s --configure-bucket odin > "$WORK/s3rver.log" 2>&1 &
    fi
    if ! listening $SFTP_PORT; then
        id odin > /dev/null 2>&1 && usermod -d "$WORK/sftp" odin || useradd -M -d "$WORK/sftp" -s /usr/sbin/nologin odin
        echo "odin:$SFTP_PASSWORD" | chpasswd
        [ -f "$WORK/ssh_host_ed25519_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$WORK/ssh_host_ed25519_key"
        printf '%s\n' "ListenAddress 127.0.0.1" "Port $SFTP_PORT" "HostKey $WORK/ssh_host_ed25519_key" \
            "PidFile $WORK/sshd.pid" "UsePAM no" "PasswordAuthentication yes" "AllowUsers odin" \
            "Subsystem sftp internal-sftp" "ForceCommand internal-sftp" > "$WORK/sshd_config"
        mkdir -p /run/sshd
        /usr/sbin/sshd -f "$WORK/sshd_config"
    fi
    if [ -z "$DISPLAY" ]; then
        export DISPLAY=:77
        xdotool getdisplaygeometry > /dev/null 2>&1 || { Xvfb :77 -screen 0 1024x768x24 > /dev/null 2>&1 & }
    fi
    for i in $(seq 50); do
        listening $S3_PORT && listening $SFTP_PORT && xdotool getdisplaygeometry > /dev/null 2>&1 && return
        sleep 0.2
    done
    echo "the servers did not start" >&2
    return 1
}

# version_json <client version> <launcher version>: a Version.json whose DIET entry has that version.
version_json()
{
    printf '{"Diet":{"version":"%s","updateflag":"Y"},"TWS":{"version":"1.0.0.1","updateflag":"Y"},' "$1"
    printf '"CNT":{"version":"1.0.0.1","updateflag":"Y"},"Admin":{"version":"1.0.0.1","updateflag":"Y"},'
    printf '"Launcher":{"version":"%s","updateflag":"Y"}}\n' "$2"
}

member_config()
{
    local key types='"DIET":"%s","TWS":"%s","CNT":"%s","Admin":"%s"'
    key=$(encrypt S3RVER)
    printf '{"SourceType":"%s","LoginSettings":{"MemberName":"DEMO","RemoteFilePath":"ODIN/",' "$1"
    printf '"S3accessKey":"%s","S3secretKey":"%s","S3bucketName":"odin","IpAddress":"127.0.0.1",' "$key" "$key"
    printf '"port":%s,"Username":"odin","Password":"%s"},' $SFTP_PORT "$(encrypt $SFTP_PASSWORD)"
    printf "\"PathSettings\":{$types,"'"Masters":"Masters/","ErrorCodes":"ErrorCodes/","BhavCopy":"BhavCopy/",' Diet/ TWS/ CNT/ Admin/
    printf '"Misc":"Misc/","Launcher":"Launcher/"},'
    printf "\"BatSettings\":{$types},\"RegFileSettings\":{$types}}\n" UpdateLauncher.bat UpdateLauncher.bat UpdateLauncher.bat \
        UpdateLauncher.bat OdinDiet.reg OdinTWS.reg OdinCNT.reg OdinAdmin.reg
}

# The remote tree under RemoteFilePath, the same on both servers but for MemberConfig.json's SourceType.
publish_remote()
{
    local files=$WORK/files tree=$WORK/sftp/ODIN
    rm -rf "$files" "$tree"
    mkdir -p "$files" "$tree"/{Config/DEMO,Masters,ErrorCodes,BhavCopy,Misc,Launcher,Diet}
    (
        cd "$files"
        echo "NSE CM contracts" > NSECM.txt
        echo "16007,Invalid order" > ErrorCodes.txt
        echo "SYMBOL,CLOSE" > BhavCopy.csv
        echo "Misc settings" > Misc.txt
        echo "1.0.0.0.2" > Client.txt
        cp "$STUBS/OdinClient/bin/Debug/net48/OdinClient.exe" OdinDiet.exe
        cp "$BIN/OdinLauncher.exe" .
        python3 -m zipfile -c "$tree/Masters/Masters.zip" NSECM.txt
        python3 -m zipfile -c "$tree/ErrorCodes/ErrorCodes.zip" ErrorCodes.txt
        python3 -m zipfile -c "$tree/BhavCopy/BhavCopy.zip" BhavCopy.csv
        python3 -m zipfile -c "$tree/Misc/Misc.zip" Misc.txt
        python3 -m zipfile -c "$tree/Launcher/Launcher.zip" OdinLauncher.exe
        python3 -m zipfile -c "$tree/Diet/OdinDiet.zip" OdinDiet.exe Client.txt
    )
    version_json 1.0.0.0.2 1.0.0.1 > "$tree/Version.json"
    member_config S3 > "$tree/Config/DEMO/MemberConfig.json"
    AWS_ACCESS_KEY_ID=S3RVER AWS_SECRET_ACCESS_KEY=S3RVER aws --endpoint-url "$AWS_ENDPOINT_URL_S3" --region ap-south-1 \
        s3 sync --delete --only-show-errors "$WORK/sftp/ODIN" s3://odin/ODIN
    member_config SFTP > "$tree/Config/DEMO/MemberConfig.json"
    chmod -R a+rX "$WORK/sftp"
}

# reg_file <key under HKEY_LOCAL_MACHINE> <name> <value>: a .reg file that sets one string value.
reg_file()
{
    printf 'Windows Registry Editor Version 5.00\n\n[HKEY_LOCAL_MACHINE\\%s]\n"%s"="%s"\n' "$1" "$2" "$3"
}

# new_install <folder> [exe name] [registry key]: a fresh client install that the registry's Path names.
new_install()
{
    local dir=$1 exe=${2:-OdinDiet.exe} key=${3:-SOFTWARE\\ODIN DietClient\\Application} base bits
    base=${exe%.exe}
    base=${base%64}
    rm -rf "$dir"
    mkdir -p "$dir/Launcher"
    cp "$STUBS/OdinClient/bin/Debug/net48/OdinClient.exe" "$dir/$exe"
    cp "$BIN/OdinLauncher.exe" "$dir/Launcher/"
    version_json 1.0.0.0.1 1.0.0.0 > "$dir/Version.json"
    echo "1.0.0.0.1" > "$dir/Client.txt"
    for bits in 32 64; do
        reg_file 'SOFTWARE\ODIN Settings' Imported "$dir/$base$bits.reg" > "$dir/$base$bits.reg"
    done
    printf '#!/bin/sh\necho "update batch ran" >> "%s/batch.txt"\n' "$dir" > "$dir/UpdateLauncher.bat"
    chmod +x "$dir/UpdateLauncher.bat"
    reg_file "$key" Path "$dir" > "$WORK/install.reg"
    mono "$STUBS/regedit/bin/Debug/net48/regedit.exe" /S "$WORK/install.reg"
}

# new_launcher <folder>: the launcher's own folder, with regedit.exe where Process.Start finds it.
new_launcher()
{
    rm -rf "$1"
    mkdir -p "$1"
    cp -r "$BIN/." "$STUBS/regedit/bin/Debug/net48/regedit.exe" "$1"
}

# set_config <launcher folder> <name> <value>: sets a string setting in its Config.json.
set_config()
{
    sed -i "s|\"$2\": \"[^\"]*\"|\"$2\": \"$3\"|" "$1/Config.json"
}

if [ "${BASH_SOURCE[0]}" = "$0" ]; then
    install_packages
    start_servers
    publish_remote
    new_install "$WORK/install"
    new_launcher "$WORK/launcher"
    set_config "$WORK/launcher" SourceType "${1:-S3}"
    cd "$WORK/launcher"
    mono OdinLauncher.exe
fi
