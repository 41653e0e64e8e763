/*
 * Adds a drop-down button that opens a bound file either with the editors configured for its
 * extension or with a null editor through the shared ExternalEditorManager's Launch. BindExtension
 * must be called to set the file and rebuild the editor items. Until then the file is null, so
 * every item stays disabled when the menu opens. Each editor item carries its ExternalEditor in
 * Tag, and both the click handler and the enable rule read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using UniversalPackageBuilder3.Configuration;

namespace UniversalPackageBuilder3.UI.Controls
{
    public class ExternalEditorMenuItem : ToolStripDropDownButton
    {
        ToolStripMenuItem _menuLaunchDefault;
        ToolStripSeparator _menuSeparator;
        ExternalEditorManager _manager;
        string _file;
        string _extension;
        public ExternalEditorMenuItem()
        {
            this._manager = Config.Current.ExternalEditorManager;
            this.Text = "编辑";
            this.ToolTipText = "使用设置的外部编辑器或系统关联来编辑文件";
            this.Image = Properties.Resources.pencil_16;
            this._menuLaunchDefault = new ToolStripMenuItem("用系统关联打开(&S)...");
            this._menuSeparator = new ToolStripSeparator();
            this.DropDownItems.AddRange(new ToolStripItem[] { this._menuSeparator, this._menuLaunchDefault });
            this._menuLaunchDefault.Click += (s, e) => this._manager.Launch(this._file, null);
            this.DropDownOpening += new EventHandler(ExternalEditorMenuItem_DropDownOpening);
        }

        void ExternalEditorMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            bool valid = File.Exists(this._file);
            foreach (ToolStripItem item in this.DropDownItems)
            {
                // The separator has no Tag, so it is always disabled. Editor items and the default
                // entry follow File.Exists, which returns false for a null path.
                item.Enabled = valid && (item.Tag != null || item == this._menuLaunchDefault);
            }
        }

        public void BindExtension(string file)
        {
            this._file = file;
            this._extension = Path.GetExtension(file);
            // The items are copied to an array first because removing from DropDownItems while
            // enumerating it would break the enumeration. Only the separator and the default entry
            // survive.
            this.DropDownItems.Cast<ToolStripItem>().Where(s => s != this._menuSeparator && s != this._menuLaunchDefault).ToArray()
                .ForEach(s => this.DropDownItems.Remove(s));

            foreach (ExternalEditor editor in this._manager.GetEditor(this._extension))
            {
                ToolStripMenuItem menu = new ToolStripMenuItem(editor.Name) { Tag = editor };
                menu.Click += new EventHandler(menu_Click);
                // Inserting at index 0 reverses the order: editors A then B end up as B, A,
                // separator, default entry.
                this.DropDownItems.Insert(0, menu);
            }
        }

        void menu_Click(object sender, EventArgs e)
        {
            ExternalEditor editor = (ExternalEditor)((ToolStripMenuItem)sender).Tag;
            this._manager.Launch(this._file, editor);
        }
    }
}
