#!/bin/sh
# Runs the farm's pending timer jobs; the installer starts it from its application-data folder.
# Here the stsadm stand-in in the hive's BIN folder (SP_HIVE) does it.
exec mono "$SP_HIVE/BIN/stsadm.exe" -o execadmsvcjobs
