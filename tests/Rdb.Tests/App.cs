using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using UniversalPackageBuilder.Addin.Rdb;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rdb.Tests
{
    /// <summary>
    /// Starts the program as Program.Main does (config, add-ins, main window) on one UI thread for
    /// all tests, runs each test body there, and makes sample images and RDB packages.
    /// </summary>
    public static class App
    {
        static App()
        {
            // The UI thread must not touch App's statics while this constructor waits for it.
            var ready = new ManualResetEvent(false);
            MainForm form = null;
            var thread = new Thread(() =>
            {
                typeof(Config).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Config.Current, null);
                ProcessorManager.Initialize();
                form = new MainForm();
                form.Show();
                ready.Set();
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            Form = form;
        }

        public static MainForm Form { get; private set; }

        /// <summary>Runs a test body on the program's UI thread.</summary>
        public static void Run(Action body)
        {
            Exception error = null;
            Form.Invoke(new Action(() =>
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }));
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Runs the message loop until the condition holds (at most 20 s).</summary>
        public static void PumpUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// While the result is not disposed, every open window is offered to answer (also inside
        /// modal loops); message boxes it leaves are closed and counted in Closed.
        /// </summary>
        public static Answerer Answer(Func<Form, bool> answer)
        {
            return new Answerer(answer);
        }

        public class Answerer : IDisposable
        {
            private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };

            public int Closed { get; private set; }

            public Answerer(Func<Form, bool> answer)
            {
                _timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (answer(form))
                            continue;
                        if (form.GetType().Name.Contains("MessageBox"))
                        {
                            form.Close();
                            Closed++;
                        }
                    }
                };
                _timer.Start();
            }

            public void Dispose()
            {
                _timer.Dispose();
            }
        }

        public static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>A new empty folder under the temp folder.</summary>
        public static string NewFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "rdbtest", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The bytes of a plain image of the given size.</summary>
        public static byte[] Image(ImageFormat format, int width, int height)
        {
            using (var bmp = new Bitmap(width, height))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bmp))
                    g.Clear(Color.Red);
                bmp.Save(ms, format);
                return ms.ToArray();
            }
        }

        /// <summary>Image data behind a GFT header: "TGF\0" at 0, the data offset (16 bit) at 0x10.</summary>
        public static byte[] Gft(byte[] data)
        {
            var header = new byte[0x20];
            new byte[] { 0x54, 0x47, 0x46, 0 }.CopyTo(header, 0);
            BitConverter.GetBytes((short)header.Length).CopyTo(header, 0x10);
            return header.Concat(data).ToArray();
        }

        /// <summary>Writes files given as relative path (with '/') and content into the folder.</summary>
        public static string MakeFiles(string root, params object[] pathAndContent)
        {
            for (int i = 0; i < pathAndContent.Length; i += 2)
            {
                var file = Path.Combine(root, (string)pathAndContent[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, (byte[])pathAndContent[i + 1]);
            }
            return root;
        }

        /// <summary>Makes an RDB package with the program (new, add folder, save) at path.</summary>
        public static string MakeRdb(string path, params object[] pathAndContent)
        {
            var package = Form.CreateNewPackage(ProcessorManager.FileHandlers.OfType<RdbFileHandler>().First());
            package.AddDirectory(null, MakeFiles(NewFolder(), pathAndContent), false, null, false, null, Form.AddDirectoryCallback);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            bool? saved = null;
            EventHandler<PackageOperationEventArgs> ok = (s, e) => saved = true, failed = (s, e) => saved = false;
            FileHandlerEventsRouter.PackageSaved += ok;
            FileHandlerEventsRouter.PackageCreateFailed += failed;
            try
            {
                Assert.True(Form.SavePackage(package, path));
                PumpUntil(() => saved.HasValue);
                Assert.True(saved.Value);
            }
            finally
            {
                FileHandlerEventsRouter.PackageSaved -= ok;
                FileHandlerEventsRouter.PackageCreateFailed -= failed;
            }
            Form.FileList.ClosePackage(package);
            return path;
        }

        /// <summary>Opens a file through the main window and waits until its package is in the tree.</summary>
        public static IPackage Open(string path)
        {
            Assert.True(Form.OpenPackage(path));
            PumpUntil(() => Form.FileList.GetOpenedPackage(path) != null);
            return Form.FileList.GetOpenedPackage(path);
        }

        /// <summary>The texts of the main window's log.</summary>
        public static string[] LogLines()
        {
            return ((ListView)Get(Form, "logView")).Items.Cast<ListViewItem>().Select(s => s.Text).ToArray();
        }
    }
}
