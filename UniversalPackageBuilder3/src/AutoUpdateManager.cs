/*
 * Runs at most one online update check at a time and reports the result to the main form's status
 * bar and log. CheckUpdate sets a shared static busy flag, subscribes three result handlers on the
 * updater singleton, marks the busy operation on the form and starts the check. Whichever handler
 * fires logs a message, sets the status text, ends the form's busy operation and clears the flag
 * so that a later check can run.
 */
namespace UniversalPackageBuilder3
{
    using FSLib.App.SimpleUpdater;
    using System;

    public class AutoUpdateManager
    {
        private Config _cfg = Config.Current;
        private static AutoUpdateManager _manager;
        /// <summary>
        /// Static re-entry guard. It is set when a check starts and cleared only by the three
        /// result handlers.
        /// </summary>
        private static bool _inExecute;

        private AutoUpdateManager()
        {
        }

        public void CheckUpdate(bool force)
        {
            // A check runs when the stored schedule says one is due or when force is true, but
            // never while an earlier check is still pending.
            if (!_inExecute && (this._cfg.IsUpdateRequired || force))
            {
                _inExecute = true;
                Updater instance = Updater.Instance;
                instance.Context.LogFile = "upb3.log";
                // Removing each handler before adding it keeps exactly one subscription per
                // handler across repeated checks, so each result is reported once.
                instance.NoUpdatesFound -= new EventHandler(this.updater_NoUpdatesFound);
                instance.UpdatesFound -= new EventHandler(this.updater_UpdatesFound);
                instance.Error -= new EventHandler(this.updater_Error);
                instance.NoUpdatesFound += new EventHandler(this.updater_NoUpdatesFound);
                instance.UpdatesFound += new EventHandler(this.updater_UpdatesFound);
                instance.Error += new EventHandler(this.updater_Error);
                // The time is stored when the check starts, not when it succeeds, so a check that
                // ends in an error still counts for the schedule in IsUpdateRequired.
                this._cfg.LastUpdateTime = DateTime.Now;
                MainForm.InstanceForm.BeginOperation(-1, "正在联网检查更新...");
                MainForm.Logger.LogStartInformation("正在联网检查更新...");
                Updater.CheckUpdateSimple("https://www.bellavex.net/service/update2/42/31/{0}", "update_c.xml");
            }
        }

        private void updater_Error(object sender, EventArgs e)
        {
            string text = "检查更新时遇到问题：" + Updater.Instance.Context.Exception.Message;
            MainForm.Logger.LogBlockInformation(text);
            MainForm.InstanceForm.SetStatusText(text);
            MainForm.InstanceForm.EndOperation();
            _inExecute = false;
        }

        private void updater_NoUpdatesFound(object sender, EventArgs e)
        {
            string text = "您使用的是最新版.";
            MainForm.Logger.LogSuccess(text);
            MainForm.InstanceForm.SetStatusText(text);
            MainForm.InstanceForm.EndOperation();
            _inExecute = false;
        }

        private void updater_UpdatesFound(object sender, EventArgs e)
        {
            string text = "发现软件新版本：" + Updater.Instance.Context.CurrentVersion;
            MainForm.Logger.LogTip(text);
            MainForm.InstanceForm.SetStatusText(text);
            MainForm.InstanceForm.EndOperation();
            _inExecute = false;
        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public static AutoUpdateManager Current
        {
            get
            {
                return (_manager ?? (_manager = new AutoUpdateManager()));
            }
        }
    }
}
