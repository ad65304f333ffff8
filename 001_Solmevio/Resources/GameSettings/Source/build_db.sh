#!/bin/sh
# Rebuilds the bundled SQLite databases GameData.bytes and QuestionData_EN.bytes (in the folder above)
# from GameData.sql and QuestionData_EN.sql (in this folder). Uses the sqlite3 tool, or python3's sqlite3 module.
set -e
cd "$(dirname "$0")"
for sName in GameData QuestionData_EN; do
	rm -f "../$sName.bytes"
	if command -v sqlite3 >/dev/null 2>&1; then
		sqlite3 "../$sName.bytes" < "$sName.sql"
	else
		python3 -c 'import sqlite3,sys; c=sqlite3.connect(sys.argv[1]); c.executescript(open(sys.argv[2]).read()); c.close()' "../$sName.bytes" "$sName.sql"
	fi
done
