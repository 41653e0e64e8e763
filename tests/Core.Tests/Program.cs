using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// Starts the program as Program.Main does (config, add-ins, main window) once for all tests,
    /// and gives helpers to wait for the handlers' events and to make sample files.
    /// </summary>
    public static class App
    {
        static App()
        {
            Config.Current.GetType().GetMethod("Load", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Config.Current, null);
            ProcessorManager.Initialize();
            Form = new MainForm();
            Form.Show();
        }

        public static MainForm Form { get; private set; }

        public static IFileHandler Handler(string typeName)
        {
            return ProcessorManager.FileHandlers.First(s => s.GetType().Name == typeName);
        }

        /// <summary>Runs the message loop until the condition holds (at most 20 s).</summary>
        public static void PumpUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>Opens a file through the main window and waits until its package is in the tree.</summary>
        public static IPackage Open(string path)
        {
            Assert.True(Form.OpenPackage(path));
            PumpUntil(() => Form.FileList.GetOpenedPackage(path) != null);
            return Form.FileList.GetOpenedPackage(path);
        }

        /// <summary>Saves through the main window and waits for the result; true when PackageSaved came.</summary>
        public static bool Save(IPackage package, string path)
        {
            bool? saved = null;
            EventHandler<PackageOperationEventArgs> ok = (s, e) => saved = true, failed = (s, e) => saved = false;
            FileHandlerEventsRouter.PackageSaved += ok;
            FileHandlerEventsRouter.PackageCreateFailed += failed;
            try
            {
                if (!Form.SavePackage(package, path))
                    return false;
                PumpUntil(() => saved.HasValue);
                return saved.Value;
            }
            finally
            {
                FileHandlerEventsRouter.PackageSaved -= ok;
                FileHandlerEventsRouter.PackageCreateFailed -= failed;
            }
        }

        /// <summary>A new empty folder under the temp folder.</summary>
        public static string NewFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "upbtest", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Writes files given as relative path (with '/') and content into a new folder.</summary>
        public static string MakeFiles(params string[] pathAndContent)
        {
            var root = NewFolder();
            for (int i = 0; i < pathAndContent.Length; i += 2)
            {
                var file = Path.Combine(root, pathAndContent[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, pathAndContent[i + 1]);
            }
            return root;
        }
    }
}
