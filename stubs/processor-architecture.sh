#!/usr/bin/env bash
# Stand-in for what Windows keeps in its registry: writes PROCESSOR_ARCHITECTURE (AMD64, ARM64
# or x86, from this machine's architecture) into Mono's registry at
# HKLM\System\CurrentControlSet\Control\Session Manager\Environment, where Msi.Is64 reads it,
# and makes HKLM\Software\Microsoft\Windows\CurrentVersion\RunOnce, which Windows always has
# and Msi.RemoveUpgradeRunOnce opens for writing.
set -euo pipefail
case "$(uname -m)" in
  x86_64) arch=AMD64 ;;
  aarch64|arm64) arch=ARM64 ;;
  *) arch=x86 ;;
esac
csharp -e "Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"System\\CurrentControlSet\\Control\\Session Manager\\Environment\").SetValue(\"PROCESSOR_ARCHITECTURE\", \"$arch\"); Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"Software\\Microsoft\\Windows\\CurrentVersion\\RunOnce\").Flush();" >/dev/null
