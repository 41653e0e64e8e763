/*
 * Keeps the configured external editors in a list and in the ExternalEditor config sub-storage,
 * under the keys <id>_exe, <id>_cmd and <id>_ext plus an idlist and a lastId counter. Load
 * rebuilds the list from idlist, Add stores fields and numbers new editors, and Unload writes the
 * ID list back. GetEditor and Launch find and start an editor for a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSLib.Config;
using UniversalPackageBuilder3.Configuration;
using System.Diagnostics;

namespace UniversalPackageBuilder3.Configuration
{
    public class ExternalEditorManager
    {
        private IConfig _editorConfig;
        public ExternalEditorManager(IConfig parentConfig)
        {
            _editorConfig = parentConfig.GetSubStorage("ExternalEditor");
        }
        internal void Load()
        {
            // For example, idlist "0,3" reads 0_exe, 0_cmd and 0_ext, then the 3_ keys; an entry
            // with no executable is skipped. Load appends to _list without clearing it.
            foreach (string id in _editorConfig.GetConfig("idlist", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string exe = _editorConfig.GetConfig(id + "_exe", "");
                if (exe.IsNullOrEmpty())
                    continue;
                _list.Add(new ExternalEditor(id.ToInt32(), exe, _editorConfig.GetConfig(id + "_cmd", "")) { Extension = _editorConfig.GetConfig(id + "_ext", "") });
            }
        }
        internal void Unload()
        {
            // Only the ID list is written here; each editor's fields are stored by Add.
            _editorConfig.SetConfig("idlist", _list.Select(s => s.ID.ToString()).Join(","));
        }
        public void Remove(ExternalEditor editor)
        {
            _list.Remove(editor);
            string id = editor.ID.ToString();
            _editorConfig.DeleteConfig(id + "_cmd");
            _editorConfig.DeleteConfig(id + "_exe");
        }
        public void Add(ExternalEditor editor)
        {
            if (editor == null || string.IsNullOrEmpty(editor.ExecuteFile))
                return;
            // A new editor (ID -1) gets the next ID and joins the list. An editor that already has
            // an ID only has its stored fields rewritten.
            if (editor.ID == -1)
            {
                editor.ID = GetNewID();
                _list.Add(editor);
            }

            string id = editor.ID.ToString();
            _editorConfig.SetConfig(id + "_exe", editor.ExecuteFile);
            _editorConfig.SetConfig(id + "_cmd", editor.Argument);
            _editorConfig.SetConfig(id + "_ext", editor.Extension);
        }
        public int LastID
        {
            get { return _editorConfig.GetConfig("lastId", -1); }
            set { _editorConfig.SetConfig("lastId", value); }
        }
        private int GetNewID()
        {
            // Pre-increments the stored counter, so with no lastId saved the first editor gets 0
            // and the next gets 1.
            return ++LastID;
        }

        private List<ExternalEditor> _list = new List<ExternalEditor>();
        public IEnumerable<ExternalEditor> List { get { return _list; } }

        public ExternalEditor[] GetEditor(string extension)
        {
            // Dots at either end are trimmed, so ".PNG" is tested as "PNG" against each editor's
            // case-insensitive pattern.
            return _list.Where(s => s.IsExtensionSupport(extension.Trim('.'))).ToArray();
        }
        public void Launch(string file, ExternalEditor editor)
        {
            // Another program gets the path with the host's separator.
            file = file.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            // Without an editor, the system's associated program opens the file; a failure is
            // logged rather than thrown.
            if (editor == null)
            {
                try
                {
                    Process.Start(file);
                }
                catch (Exception ex)
                {
                    MainForm.Logger.LogError("无法启动系统默认程序，未找到关联程序。（" + ex.Message + "）");
                }
            }
            else
                editor.Start(file);
        }
    }
}
