#!/bin/sh
# Stops the web stand-ins that start-web.sh started (by the process id it saved).
cd "$(dirname "$0")"
[ -f web.pid ] && kill "$(cat web.pid)" 2>/dev/null; rm -f web.pid
