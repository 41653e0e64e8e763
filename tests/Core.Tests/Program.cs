using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using Xunit;

// The tests share one main window, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
            // No update check at start; the update test runs its own.
            Config.Current.UpdateMethod = 0;
            ProcessorManager.Initialize();
            // The window lives on a thread of its own with its message loop, as in the program; the
            // tests run their steps there through Ui.
            // (The thread must not touch App's statics while this constructor runs.)
            var ready = new System.Threading.ManualResetEvent(false);
            MainForm form = null;
            var thread = new System.Threading.Thread(() =>
            {
                form = new MainForm();
                form.Shown += (s, e) => ready.Set();
                Application.Run(form);
            }) { IsBackground = true };
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            Form = form;
        }

        public static MainForm Form { get; private set; }

        /// <summary>Runs a step on the window's thread.</summary>
        public static void Ui(Action action)
        {
            Form.Invoke(action);
        }

        public static T Ui<T>(Func<T> func)
        {
            return (T)Form.Invoke(func);
        }

        public static IFileHandler Handler(string typeName)
        {
            return ProcessorManager.FileHandlers.First(s => s.GetType().Name == typeName);
        }

        /// <summary>Waits until the condition, checked on the window's thread, holds (at most 20 s).</summary>
        public static void WaitUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!Ui(condition))
            {
                Assert.True(DateTime.Now < end, "timed out: " + Ui(() => Form.StatusLabel.Text));
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>Opens a file through the main window and waits until its package is in the tree.</summary>
        public static IPackage Open(string path)
        {
            Assert.True(Ui(() => Form.OpenPackage(path)));
            WaitUntil(() => Form.FileList.GetOpenedPackage(path) != null);
            return Ui(() => Form.FileList.GetOpenedPackage(path));
        }

        public static bool Close(IPackage package)
        {
            return Ui(() => Form.FileList.ClosePackage(package));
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
                if (!Ui(() => Form.SavePackage(package, path)))
                    return false;
                WaitUntil(() => saved.HasValue);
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
