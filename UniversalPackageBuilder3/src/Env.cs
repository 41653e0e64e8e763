/*
 * Provides process-wide file helpers: a scratch folder under the user's %TEMP%, new uniquely named
 * paths inside it, a factory for empty packages, and file-opening wrappers. The wrappers show an
 * error dialog and return null instead of throwing.
 */
namespace UniversalPackageBuilder3
{
    using FSLib.Windows.Forms;
    using global::UniversalPackageBuilder3.Processor;
    using System;
    using System.IO;

    public class Env
    {
        public static string GetNewRandomPackageFilePath()
        {
            // Only the folder is created. The returned .tmp file does not exist yet, and the
            // caller creates it.
            Directory.CreateDirectory(TempDirectory);
            return Path.Combine(TempDirectory, Guid.NewGuid().ToString() + ".tmp");
        }

        public static string GetNewRandomWorkingDirectory()
        {
            // Unlike the package path, this directory is created before the path is returned.
            string path = Path.Combine(TempDirectory, Guid.NewGuid().ToString());
            Directory.CreateDirectory(path);
            return path;
        }

        static Env()
        {
            // Computed once, when the class is first used.
            TempDirectory = Path.Combine(Environment.ExpandEnvironmentVariables("%TEMP%"), "UPB3");
        }

        public static IPackage CreatePackage()
        {
            return new global::UniversalPackageBuilder3.Processor.Package();
        }

        public static Stream OpenFileRead(string path)
        {
            try
            {
                return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                // On failure this shows an error dialog and returns null, so callers must check
                // the result rather than catch an exception.
                MessageDialog.Error("打开文件 {0} 失败：{1}".FormatWith(path, e.Message));
                return null;
            }
        }

        public static Stream OpenFileWrite(string path)
        {
            try
            {
                // FileMode.Create truncates an existing file, and FileShare.None keeps other
                // openers out until the stream is closed.
                return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            }
            catch (Exception e)
            {
                MessageDialog.Error("打开文件 {0} 写入失败：{1}".FormatWith(path, e.Message));
                return null;
            }
        }

        public static string TempDirectory { get; private set; }
    }
}
