#!/bin/bash
# Starts the Firebird 3 server (Debian firebird3.0-server) on localhost:3050 if it is not running yet.
# Run as root; installs the package when it is missing.
set -e
port_open() { (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; }
port_open && exit 0
if ! dpkg -s firebird3.0-server >/dev/null 2>&1; then
  apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q firebird3.0-server
  port_open && exit 0
fi
mkdir -p /run/firebird3.0 && chown firebird:firebird /run/firebird3.0
su -s /bin/sh firebird -c "/usr/sbin/fbguard -daemon -forever"
for i in $(seq 60); do port_open && exit 0; sleep 0.5; done
echo "Firebird did not start on port 3050" >&2; exit 1
