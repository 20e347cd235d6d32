#!/usr/bin/env bash
# Stand-in for what Windows keeps in its registry: writes PROCESSOR_ARCHITECTURE (AMD64, ARM64
# or x86, from this machine's architecture) into Mono's registry at
# HKLM\System\CurrentControlSet\Control\Session Manager\Environment, where Msi.Is64 reads it.
set -euo pipefail
case "$(uname -m)" in
  x86_64) arch=AMD64 ;;
  aarch64|arm64) arch=ARM64 ;;
  *) arch=x86 ;;
esac
csharp -e "Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"System\\CurrentControlSet\\Control\\Session Manager\\Environment\").SetValue(\"PROCESSOR_ARCHITECTURE\", \"$arch\");" >/dev/null
