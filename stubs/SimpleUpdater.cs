// Stand-in for FSLib.App.SimpleUpdater (an update checker not served by any package registry):
// fetches the update file over HTTP, reads the version in it and compares it with the running
// program's version. The environment variable UPB3_UPDATE_URL, when set, replaces the address
// template it is given (for a server on this machine); update_c.xml beside this file is a sample.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace FSLib.App.SimpleUpdater
{
    public class UpdateContext
    {
        public string LogFile { get; set; }

        /// <summary>The version named in the update file.</summary>
        public string CurrentVersion { get; set; }

        public Exception Exception { get; set; }
    }

    public class Updater
    {
        private static Updater _instance;

        public static Updater Instance
        {
            get { return _instance ?? (_instance = new Updater()); }
        }

        public UpdateContext Context { get; private set; }

        public event EventHandler UpdatesFound;
        public event EventHandler NoUpdatesFound;
        public event EventHandler Error;

        private Updater()
        {
            Context = new UpdateContext();
        }

        /// <summary>Starts the check in the background; the result comes back on the caller's thread as one of the events.</summary>
        public static void CheckUpdateSimple(string urlTemplate, string updateFile)
        {
            var template = Environment.GetEnvironmentVariable("UPB3_UPDATE_URL");
            var url = string.Format(string.IsNullOrEmpty(template) ? urlTemplate : template, updateFile);
            var operation = AsyncOperationManager.CreateOperation(null);
            var updater = Instance;
            new Thread(() =>
            {
                EventHandler result;
                try
                {
                    string text;
                    using (var client = new WebClient())
                        text = client.DownloadString(url);
                    updater.Context.CurrentVersion = XDocument.Parse(text).Root.Element("AppVersion").Value.Trim();
                    updater.Context.Exception = null;
                    result = new Version(updater.Context.CurrentVersion) > GetProgramVersion() ? updater.UpdatesFound : updater.NoUpdatesFound;
                }
                catch (Exception ex)
                {
                    updater.Context.Exception = ex;
                    result = updater.Error;
                }
                operation.PostOperationCompleted(_ => { if (result != null) result(updater, EventArgs.Empty); }, null);
            }) { IsBackground = true }.Start();
        }

        private static Version GetProgramVersion()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            return new Version(FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion);
        }
    }
}
