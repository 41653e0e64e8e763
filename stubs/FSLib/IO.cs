// Stand-in for the FSLib library's file and shell helpers (FSLib.IOUtility, Explorer of
// FSLib.Windows.Interactive, FSLib.Windows.Win32), not served by any package registry. Copies
// are done for real with System.IO.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace FSLib
{
    public class IOUtility
    {
        public static void WriteAllBytes(string path, byte[] data)
        {
            EnsureParent(path);
            File.WriteAllBytes(path, data);
        }

        public static void WriteAllLines(string path, string[] lines)
        {
            EnsureParent(path);
            File.WriteAllLines(path, lines);
        }

        public static string[] GetAllFiles(string folder)
        {
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
        }

        public static string GetExtensionWithoutDot(string path)
        {
            return Path.GetExtension(path).TrimStart('.');
        }

        private static void EnsureParent(string path)
        {
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
        }
    }
}

namespace FSLib.Windows.Win32
{
    public static class UnsafeNativeMethods
    {
        public enum FO { FO_MOVE = 1, FO_COPY = 2, FO_DELETE = 3, FO_RENAME = 4 }

        [Flags]
        public enum FOF { FOF_MULTIDESTFILES = 0x1, FOF_SILENT = 0x4, FOF_NOCONFIRMATION = 0x10 }
    }
}

namespace FSLib.Windows.Interactive
{
    using FSLib.Windows.Win32;

    /// <summary>Shell operations: open a folder, copy files and folders.</summary>
    public static class Explorer
    {
        public static void OpenInExplorer(string folder)
        {
            StartShell(folder);
        }

        public static void OpenLocationInExplorer(string file)
        {
            StartShell(Path.GetDirectoryName(file));
        }

        private static void StartShell(string target)
        {
            try
            {
                Process.Start(target);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Copies a file or folder to target; a source ending in "\*" copies the folder's content into target.</summary>
        public static void ShellCopy(IntPtr owner, string source, string target, string title)
        {
            ShellOperation(owner, source, target, title, UnsafeNativeMethods.FO.FO_COPY, UnsafeNativeMethods.FOF.FOF_NOCONFIRMATION);
        }

        /// <summary>Sources and targets are lists separated by '\0'; with one target, every source goes into it (or becomes it).</summary>
        public static void ShellOperation(IntPtr owner, string sources, string targets, string title, UnsafeNativeMethods.FO operation, UnsafeNativeMethods.FOF flags)
        {
            var src = sources.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            var dst = targets.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < src.Length; i++)
            {
                var target = (flags & UnsafeNativeMethods.FOF.FOF_MULTIDESTFILES) != 0 ? dst[i] : dst[0];
                if (src[i].EndsWith("*"))
                {
                    var folder = src[i].TrimEnd('*').TrimEnd('\\', '/');
                    foreach (var item in Directory.GetFileSystemEntries(folder))
                        Transfer(item, Path.Combine(target, Path.GetFileName(item)), operation);
                }
                else
                {
                    if (src.Length > 1 && (flags & UnsafeNativeMethods.FOF.FOF_MULTIDESTFILES) == 0)
                        target = Path.Combine(target, Path.GetFileName(src[i]));
                    Transfer(src[i], target, operation);
                }
            }
        }

        private static void Transfer(string source, string target, UnsafeNativeMethods.FO operation)
        {
            if (operation == UnsafeNativeMethods.FO.FO_DELETE)
            {
                if (Directory.Exists(source)) Directory.Delete(source, true); else File.Delete(source);
                return;
            }
            if (Directory.Exists(source))
            {
                Directory.CreateDirectory(target);
                foreach (var item in Directory.GetFileSystemEntries(source))
                    Transfer(item, Path.Combine(target, Path.GetFileName(item)), operation);
                if (operation == UnsafeNativeMethods.FO.FO_MOVE)
                    Directory.Delete(source, true);
                return;
            }
            var dir = Path.GetDirectoryName(target);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            if (operation == UnsafeNativeMethods.FO.FO_COPY)
                File.Copy(source, target, true);
            else
            {
                if (File.Exists(target)) File.Delete(target);
                File.Move(source, target);
            }
        }
    }
}

/// <summary>The same helpers under the name the callers use without a namespace.</summary>
public class IOUtility : FSLib.IOUtility
{
}
