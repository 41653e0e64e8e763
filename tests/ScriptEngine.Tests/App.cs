using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using UPB.ScriptEngine.Scripting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScriptEngine.Tests
{
    /// <summary>Starts the program once for all tests.</summary>
    public class ProgramFixture : IDisposable
    {
        public ProgramFixture()
        {
            App.Start();
        }

        public void Dispose()
        {
            App.Form.Invoke(new Action(Application.ExitThread));
        }
    }

    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }

    /// <summary>
    /// Starts the program as Program.Main does (config, add-ins, main window on its own thread), once
    /// for all tests through <see cref="ProgramFixture"/>; dialogs that scripts show are answered
    /// with <see cref="Answer"/>.
    /// </summary>
    public static class App
    {
        public static void Start()
        {
            Config.Current.GetType().GetMethod("Load", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Config.Current, null);
            Config.Current.UpdateMethod = 0;
            ProcessorManager.Initialize();
            var ready = new System.Threading.ManualResetEvent(false);
            var thread = new System.Threading.Thread(() =>
            {
                Form = new MainForm();
                Form.Shown += (s, e) => ready.Set();
                var timer = new Timer { Interval = 100, Enabled = true };
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Modal && !(f is FSLib.Windows.Forms.WaitingDialog)).ToList().ForEach(f => f.DialogResult = Answer);
                Application.Run(Form);
            }) { IsBackground = true };
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
        }

        public static MainForm Form { get; private set; }

        /// <summary>The button pressed on any dialog that opens.</summary>
        public static DialogResult Answer = DialogResult.OK;

        public static T Ui<T>(Func<T> func)
        {
            return (T)Form.Invoke(func);
        }

        /// <summary>Waits until the condition, checked on the window's thread, holds (at most 20 s).</summary>
        public static void WaitUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!Ui(condition))
            {
                Assert.True(DateTime.Now < end, "timed out");
                System.Threading.Thread.Sleep(10);
            }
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

        /// <summary>Runs a script file as the Tools menu does and waits until the engine has finished.</summary>
        public static ExecuteEngine Run(string script)
        {
            var engine = new ExecuteEngine(script, script);
            engine.Execute();
            // The engine drops its temporary variables (scriptPath among them) as its last step.
            WaitUntil(() => HostingEnvironment.GetTmpEnvironmentVar("scriptPath") == "");
            return engine;
        }

        /// <summary>Writes a script (lines separated by '|') into the folder and runs it.</summary>
        public static ExecuteEngine Run(string folder, string lines)
        {
            var script = Path.Combine(folder, "script.txt");
            File.WriteAllText(script, lines.Replace("|", "\n"));
            return Run(script);
        }

        /// <summary>Writes files given as relative path (with '/') and content into a new folder.</summary>
        public static string MakeFiles(params string[] pathAndContent)
        {
            var root = Path.Combine(Path.GetTempPath(), "upbtest", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            for (int i = 0; i < pathAndContent.Length; i += 2)
            {
                var file = Path.Combine(root, pathAndContent[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, pathAndContent[i + 1]);
            }
            return root;
        }

        /// <summary>Makes a ZIP package of the given files at path.</summary>
        public static void MakeZip(string path, params string[] pathAndContent)
        {
            ZipFile.CreateFromDirectory(MakeFiles(pathAndContent), path);
        }

        /// <summary>The entries of a ZIP file with their text, as "name=text" sorted by name.</summary>
        public static string[] ZipContent(string path)
        {
            using (var zip = ZipFile.OpenRead(path))
            {
                return zip.Entries.Select(s => s.FullName + "=" + new StreamReader(s.Open()).ReadToEnd()).OrderBy(s => s).ToArray();
            }
        }
    }
}
