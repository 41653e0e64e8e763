/*
 * Hosts a FileEditor in a standalone window and gives it a toolbar of its own in place of the
 * editor's built-in one. A path reaches the editor in one of two ways: through the open dialog, or
 * by dropping a matching file onto it. In both cases the path is assigned to the editor's File
 * property. Saving writes back to that same path. Every toolbar action works on the editor field,
 * which is only filled in by the Load handler.
 */
using FSLib.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace UPB3.ExternalEditor.Gmd.UI.Dialogs {
    public class StandaloneEditDialog : FunctionalForm {
        private FileEditor _editor;
        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripButton tsOpen;
        private ToolStripButton tsSave;
        private ToolStripButton tsHelp;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsExportToTxt;
        /// <summary>
        /// One instance is kept for the form's lifetime and reused on every open.
        /// </summary>
        private OpenFileDialog _ofd = new OpenFileDialog() { Filter = "GMD/TXD文件(*.gmd;*.txd)|*.gmd;*.txd;", Title = "打开 GMD/TXD 文件...." };
        /// <summary>
        /// Entries have no leading dot. Both drag handlers pass this set, so adding an extension
        /// here widens drag-and-drop but not the open dialog's filter.
        /// </summary>
        private HashSet<string> _acceptFileExts = new HashSet<string>() { "txd", "gmd" };
        public StandaloneEditDialog() {
            InitializeComponent();
            // The lambda reads _editor at click time, not now, so it can be attached before the
            // editor exists.
            tsExportToTxt.Click += (s, e) => _editor.ExportToFile();
        }
        private void StandaloneEditDialog_Load(object sender, EventArgs e) {
            // The editor exists only once Load has run, so the export handler set in the
            // constructor depends on Load having run before any click.
            _editor = new FileEditor() { Dock = DockStyle.Fill, ShowToolbar = false };
            Controls.Add(_editor);
            // Bringing the Fill-docked editor to the front makes it lay out last, so it takes the
            // space below the toolbar and does not sit underneath it.
            _editor.BringToFront();

            tsOpen.Click += tsOpen_Click;
            tsSave.Click += tsSave_Click;
            tsHelp.Click += tsHelp_Click;

            _editor.AllowDrop = true;
            _editor.DragEnter += (_s, _e) => {
                // A drag is accepted only when it carries a file whose extension is in the
                // accepted set.
                _e.Effect = (_e.Data as DataObject).HasAvailableFileItem(false, true, _acceptFileExts)
                    ? DragDropEffects.Copy
                    : DragDropEffects.None;
            };
            _editor.DragDrop += (_s, _e) => {
                // Only the first matching file is opened. If none match, the current file stays
                // loaded.
                string item = (_e.Data as DataObject).GetAvailableFileItem(false, true, _acceptFileExts).FirstOrDefault();
                if (!item.IsNullOrEmpty()) {
                    _editor.File = item;
                }
            };
        }
        private void tsHelp_Click(object sender, EventArgs e) {
            Information("Gmd/Txd 编辑器插件 for 通用包处理工具v3 by mitaVio(小林)\n\n提供GMD/TXD文件的可视化编辑功能。\n感谢 userA、QQext作者、小红、userB 等所有在开发过程中提供相关资料的同学 :-)");
        }

        private void tsSave_Click(object sender, EventArgs e) {
            // With no file loaded, saving does nothing and shows no message.
            if (_editor.File.IsNullOrEmpty()) {
                return;
            }
            // The file is written to the path it was loaded from, overwriting it; there is no
            // save-as.
            _editor.Save(_editor.File);
            Information("已保存");
        }

        private void tsOpen_Click(object sender, EventArgs e) {
            // Cancelling the dialog leaves the currently loaded file in place.
            if (_ofd.ShowDialog() != DialogResult.OK) {
                return;
            }
            _editor.File = _ofd.FileName;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds only the toolbar; the editor control is added later, in Load.
        /// </summary>
        private void InitializeComponent() {
            var resources = new ComponentResourceManager(typeof(StandaloneEditDialog));
            toolStrip1 = new ToolStrip();
            toolStripSeparator1 = new ToolStripSeparator();
            tsOpen = new ToolStripButton();
            tsSave = new ToolStripButton();
            tsHelp = new ToolStripButton();
            tsExportToTxt = new ToolStripButton();
            toolStrip1.SuspendLayout();
            SuspendLayout();

            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.Items.AddRange(new ToolStripItem[] { tsOpen, tsSave, tsExportToTxt, toolStripSeparator1, tsHelp });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(464, 25);
            toolStrip1.TabIndex = 1;
            toolStrip1.Text = "toolStrip1";

            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 25);

            tsOpen.Image = Properties.Resources._047;
            tsOpen.ImageTransparentColor = Color.Magenta;
            tsOpen.Name = "tsOpen";
            tsOpen.Size = new Size(70, 22);
            tsOpen.Text = "打开(&O)";

            tsSave.Image = (Image)resources.GetObject("tsSave.Image");
            tsSave.ImageTransparentColor = Color.Magenta;
            tsSave.Name = "tsSave";
            tsSave.Size = new Size(67, 22);
            tsSave.Text = "保存(&S)";

            tsHelp.Image = Properties.Resources._043;
            tsHelp.ImageTransparentColor = Color.Magenta;
            tsHelp.Name = "tsHelp";
            tsHelp.Size = new Size(69, 22);
            tsHelp.Text = "关于(&H)";

            tsExportToTxt.Image = Properties.Resources.up_16;
            tsExportToTxt.ImageTransparentColor = Color.Magenta;
            tsExportToTxt.Name = "tsExportToTxt";
            tsExportToTxt.Size = new Size(103, 22);
            tsExportToTxt.Text = "导出为文本(&E)";

            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(464, 360);
            Controls.Add(toolStrip1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "StandaloneEditDialog";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Gmd/Txd独立编辑器";
            Load += StandaloneEditDialog_Load;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
