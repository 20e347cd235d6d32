using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace MIVIRIO
{
    /// <summary>
    /// Paths with the roots the backup rules and manifests use: "uuid:&lt;id&gt;" plus a share,
    /// "\\?\UNC\server\share", a volume name ending in '}', and otherwise the volume that holds a
    /// local path. The platform's separator is kept, as ConvertSCE does.
    /// </summary>
    public static class Path
    {
        public static readonly char DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;

        static string Separator
        {
            get { return DirectorySeparatorChar.ToString(); }
        }

        static string UncPrefix
        {
            get { return String.Format(@"{0}{0}?{0}UNC{0}", DirectorySeparatorChar); }
        }

        internal static bool IsSpecialRoot(string path)
        {
            return path.StartsWith("uuid:", StringComparison.InvariantCultureIgnoreCase)
                || path.StartsWith(UncPrefix, StringComparison.InvariantCultureIgnoreCase)
                || -1 != path.IndexOf('}');
        }

        /// <summary>
        /// The root, ending in a separator; empty for null, empty or relative input.
        /// </summary>
        public static string GetPathRoot(string path)
        {
            if (String.IsNullOrEmpty(path))
                return String.Empty;
            if (path.StartsWith("uuid:", StringComparison.InvariantCultureIgnoreCase)
                || path.StartsWith(UncPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                // The prefix, then the first two segments after it (id and share, or server and share).
                string prefix = path.StartsWith(UncPrefix, StringComparison.InvariantCultureIgnoreCase) ? UncPrefix : String.Empty;
                string[] parts = path.Substring(prefix.Length).Split(new char[] { DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder root = new StringBuilder(prefix);
                for (int i = 0; i < parts.Length && i < 2; i++)
                    root.Append(parts[i]).Append(DirectorySeparatorChar);
                return root.ToString();
            }
            int pos = path.IndexOf('}');
            if (-1 != pos)
                return path.Substring(0, pos + 1) + Separator;
            if (!System.IO.Path.IsPathRooted(path))
                return String.Empty;
            string volume = VolumeInfo.VolumePathName(path);
            return String.IsNullOrEmpty(volume) ? System.IO.Path.GetPathRoot(path) : volume;
        }

        /// <summary>
        /// The root as token 0 (when there is one), then each segment without separators.
        /// </summary>
        public static string[] Tokenize(string path)
        {
            List<string> tokens = new List<string>();
            if (String.IsNullOrEmpty(path))
                return tokens.ToArray();
            string root = GetPathRoot(path);
            string rest = path;
            if (root.Length > 0)
            {
                tokens.Add(root);
                rest = path.Length > root.Length ? path.Substring(root.Length) : String.Empty;
            }
            tokens.AddRange(rest.Split(new char[] { DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries));
            return tokens.ToArray();
        }

        public static string Combine(string path1, string path2)
        {
            if (String.IsNullOrEmpty(path1))
                return path2;
            if (String.IsNullOrEmpty(path2))
                return path1;
            return path1.TrimEnd(DirectorySeparatorChar) + Separator + path2.TrimStart(DirectorySeparatorChar);
        }

        /// <summary>
        /// The last segment; empty when the path ends in a separator.
        /// </summary>
        public static string GetFileName(string path)
        {
            if (null == path)
                return null;
            return path.Substring(path.LastIndexOf(DirectorySeparatorChar) + 1);
        }

        /// <summary>
        /// The path without its last segment and separator; null for a root or null.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            if (null == path)
                return null;
            string root = GetPathRoot(path);
            string trimmed = path.TrimEnd(DirectorySeparatorChar);
            int pos = trimmed.LastIndexOf(DirectorySeparatorChar);
            if (trimmed.Length + 1 <= root.Length || -1 == pos)
                return null;
            return (pos + 1 <= root.Length) ? root : trimmed.Substring(0, pos);
        }
    }

    public static class Directory
    {
        public static bool Exists(string path)
        {
            return System.IO.Directory.Exists(path);
        }

        /// <summary>
        /// Creates the folder (and its parents) with full access for everyone, where the platform
        /// keeps access lists.
        /// </summary>
        public static void CreateDirectoryAllAccess(string path)
        {
            System.IO.DirectoryInfo info = System.IO.Directory.CreateDirectory(path);
            try
            {
                DirectorySecurity security = info.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));
                info.SetAccessControl(security);
            }
            catch (PlatformNotSupportedException)
            {
            }
            catch (NotImplementedException)
            {
            }
        }
    }

    public static class File
    {
        public static bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }
    }

    /// <summary>
    /// What FAttributes.GetAttributes reads besides the attribute bits.
    /// </summary>
    public struct FileAttributes
    {
        public ulong Size;
    }

    public static class Utilities
    {
        /// <summary>
        /// The letters and digits of a string, in order; null stays null.
        /// </summary>
        public static string GetAlnum(string value)
        {
            if (null == value)
                return null;
            StringBuilder alnum = new StringBuilder();
            foreach (char c in value)
            {
                if (Char.IsLetterOrDigit(c))
                    alnum.Append(c);
            }
            return alnum.ToString();
        }
    }
}
