/*
 * Keeps the application's settings in a per-user registry store and exposes them as typed
 * properties. Load must run before any other member, because it creates the store, the
 * "DialogStat" sub-store used for window sizes and positions, and the external editor manager;
 * Unload passes on to that manager's Unload. Two file-list options are cached in nullable fields
 * after their first read, while the other properties go to the store on each access.
 * IsUpdateRequired combines UpdateMethod and LastUpdateTime to decide whether an automatic update
 * check is due.
 */
namespace UniversalPackageBuilder3
{
    using FSLib.Config;
    using FSLib.Windows.Config;
    using global::UniversalPackageBuilder3.Configuration;
    using Microsoft.Win32;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class Config
    {
        private IConfig _cfg;
        /// <summary>
        /// Single shared instance. The private constructor leaves every field empty until Load is
        /// called.
        /// </summary>
        public static readonly Config Current = new Config();
        private IConfig _dlgCfg;
        private ExternalEditorManager _externalEditorManager;
        private bool? _keepFileTreeFocus;
        private bool? _usingNaturalSorting;

        private Config()
        {
        }

        internal void Load()
        {
            this._cfg = ConfigStorage.CreateRegistryConfig(Registry.CurrentUser, @"Software\mitaVio\UPB3", true);
            this._dlgCfg = this._cfg.GetSubStorage("DialogStat");
            this._externalEditorManager = new ExternalEditorManager(this._cfg);
            this._externalEditorManager.Load();
        }

        public void RestoreFormStat<T>(T form) where T: Form
        {
            if (!this.PreserveDialogPosition)
            {
                return;
            }
            // Keys come from the compile-time type argument, not the runtime type. With T named X
            // the entries are X_size and X_location, which match what SaveFormStat wrote for the
            // same T.
            string key = typeof(T).Name;
            Size? size = this._dlgCfg.GetSize(key + "_size");
            Point? location = this._dlgCfg.GetPoint(key + "_location");
            if (size.HasValue)
            {
                form.Size = size.Value;
            }
            if (location.HasValue)
            {
                // The start position must be Manual, or the form would place itself and ignore the
                // stored Location.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = location.Value;
            }
        }

        public void SaveFormStat<T>(T form) where T: Form
        {
            // Only a window in the normal state is saved, so the bounds of a minimized or
            // maximized window never overwrite the stored ones.
            if (this.PreserveDialogPosition && (form.WindowState == FormWindowState.Normal))
            {
                string key = typeof(T).Name;
                this._dlgCfg.SetSize(key + "_size", form.Size);
                this._dlgCfg.SetPoint(key + "_location", form.Location);
            }
        }

        internal void Unload()
        {
            this._externalEditorManager.Unload();
        }

        public IConfig Cfg
        {
            get
            {
                return this._cfg;
            }
        }

        public ExternalEditorManager ExternalEditorManager
        {
            get
            {
                return this._externalEditorManager;
            }
        }

        public bool IsUpdateRequired
        {
            get
            {
                // UpdateMethod 0 means never and 3 means always. Any other value needs a stored
                // time of the last check, and without one a check is due.
                int updateMethod = this.UpdateMethod;
                if (updateMethod == 0)
                {
                    return false;
                }
                if (updateMethod == 3)
                {
                    return true;
                }
                DateTime? lastUpdateTime = this.LastUpdateTime;
                if (!lastUpdateTime.HasValue)
                {
                    return true;
                }
                DateTime lastTime = lastUpdateTime.Value;
                // For 1, a different day of the month is enough: a last check on the 5th at 09:00
                // and now the 6th at 08:00 gives true. On the same day of the month a full 24
                // hours must have passed, so the 5th at 18:00 gives false.
                if (updateMethod == 1)
                {
                    if (lastTime.Day == DateTime.Now.Day)
                    {
                        return (DateTime.Now - lastTime).TotalDays >= 1.0;
                    }
                    return true;
                }
                // Any other value requires more than six whole days since the last check.
                return (DateTime.Now - lastTime).TotalDays > 6.0;
            }
        }

        public bool KeepFileTreeFocus
        {
            get
            {
                // The value is read once from the store, with true as the default, and then
                // cached. The setter updates both the cache and the store so they stay in
                // agreement.
                if (!this._keepFileTreeFocus.HasValue)
                {
                    this._keepFileTreeFocus = this._cfg.GetConfig<bool>("filelist_keepfocus", true);
                }
                return this._keepFileTreeFocus.Value;
            }
            set
            {
                this._keepFileTreeFocus = value;
                this._cfg.SetConfig("filelist_keepfocus", value);
            }
        }

        public DateTime? LastUpdateTime
        {
            get
            {
                return this._cfg.GetDateTime("LastUpdate");
            }
            set
            {
                this._cfg.SetDateTime("LastUpdate", value);
            }
        }

        public bool PreserveDialogPosition
        {
            get
            {
                // This property is not cached, so a change made through the setter applies to the
                // next RestoreFormStat or SaveFormStat call.
                return this._cfg.GetConfig<bool>("preserveDialogPosition", false);
            }
            set
            {
                this._cfg.SetConfig("preserveDialogPosition", value);
            }
        }

        public bool ShowDiagnosticsInfo
        {
            get
            {
                return this._cfg.GetConfig<bool>("ShowDiagnosticsInfo");
            }
            set
            {
                this._cfg.SetConfig("ShowDiagnosticsInfo", value);
            }
        }

        public int UpdateMethod
        {
            get
            {
                // The store key is "updateFrequency". Its default of 1 selects the day-based rule
                // in IsUpdateRequired.
                return this._cfg.GetConfig<int>("updateFrequency", 1);
            }
            set
            {
                this._cfg.SetConfig("updateFrequency", value);
            }
        }

        public bool UsingNaturalSorting
        {
            get
            {
                // Uses the same caching scheme as KeepFileTreeFocus, with true as the default.
                if (!this._usingNaturalSorting.HasValue)
                {
                    this._usingNaturalSorting = this._cfg.GetConfig<bool>("filelist_usingNaturalSorting", true);
                }
                return this._usingNaturalSorting.Value;
            }
            set
            {
                this._usingNaturalSorting = value;
                this._cfg.SetConfig("filelist_usingNaturalSorting", value);
            }
        }
    }
}
