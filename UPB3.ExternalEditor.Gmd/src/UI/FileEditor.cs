using System;
using System.IO;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.Processor.PreviewHandlers;

namespace UPB3.ExternalEditor.Gmd.UI
{
    /// <summary>
    /// GMD/TXD 文件编辑器：文件树加一个小工具栏。既作为预览页显示封包中选中的文件，也用在独立编辑器窗口中
    /// </summary>
    public class FileEditor : PreviewControlBase, IPreviewControl
    {
        /// <summary>
        /// Null whenever the tree holds no file, because a failed load resets it together with the
        /// tree.
        /// </summary>
        private string _file;
        private DragDropEffects _fileDropEffect;

        private ToolStrip toolStrip1;
        private ToolStripButton tsSave;
        private ToolStripButton tsExport;
        private FileTreeView tree;

        public FileEditor()
        {
            InitializeComponent();

            EnableFileType = new[] { "gmd", "txd" };
            // 拖入的文件交给编辑器自身的拖放事件（独立编辑器窗口以此打开文件），节点的拖动仍由文件树处理
            tree.DragEnter += (s, e) =>
            {
                // Only file drops are handed to the editor's own drag events. Node drags inside
                // the tree fall through to the tree's own handling.
                if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                    return;
                OnDragEnter(e);
                // The effect chosen on entry is kept and applied again on every DragOver, so the
                // drop cursor stays the same while a file is dragged across the tree.
                _fileDropEffect = e.Effect;
            };
            tree.DragOver += (s, e) =>
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    e.Effect = _fileDropEffect;
            };
            tree.DragDrop += (s, e) =>
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    OnDragDrop(e);
            };
        }

        /// <summary>
        /// 是否显示工具栏（独立编辑器窗口有自己的工具栏）
        /// </summary>
        public bool ShowToolbar
        {
            get { return toolStrip1.Visible; }
            set { toolStrip1.Visible = value; }
        }

        /// <summary>
        /// 当前显示的文件路径。设置时载入文件，无法解析的文件会提示错误并清空编辑器
        /// </summary>
        public string File
        {
            get { return _file; }
            set
            {
                // On failure the path and the tree are both reset to null, so File never names a
                // file the tree does not hold.
                _file = value;
                try
                {
                    // A null or empty path clears the tree without showing an error.
                    tree.File = value.IsNullOrEmpty() ? null : new GmdFile(value);
                }
                catch (Exception ex)
                {
                    _file = null;
                    tree.File = null;
                    Error("无法打开文件 {0}：{1}".FormatWith(value, ex.Message));
                }
            }
        }

        /// <summary>
        /// 保存到指定路径，并重新载入保存后的文件
        /// </summary>
        public void Save(string path)
        {
            if (tree.File == null)
                return;
            tree.File.Save(path);
            // Setting File again reloads from the written path, so the editor then shows the saved
            // file. If that load fails, the editor is cleared.
            File = path;
        }

        /// <summary>
        /// 导出为文本文件
        /// </summary>
        public void ExportToFile()
        {
            tree.ExportToFile();
        }

        public override void UpdatePreview()
        {
            base.UpdatePreview();

            // With no entry, or an entry that fails validation, the editor is cleared instead of
            // keeping the last file.
            if (CurrentEntry == null || !ValidateNode())
            {
                File = null;
                return;
            }
            File = CurrentEntry.CurrentFilePath;
        }

        private void tsSave_Click(object sender, EventArgs e)
        {
            if (tree.File == null)
                return;
            // 封包中的文件：写入新的工作文件并设为条目的替换文件，条目由此标记为已修改，保存封包时写入包中。
            // 替换文件变更后会引发 Changed，预览随之载入新文件
            var path = Path.Combine(Env.GetNewRandomWorkingDirectory(), CurrentEntry.FileName);
            // Writing into a new random directory lets the file keep the entry's own name without
            // overwriting the file currently shown.
            tree.File.Save(path);
            CurrentEntry.ReplacedFilePath = path;
        }

        private void InitializeComponent()
        {
            this.toolStrip1 = new ToolStrip();
            this.tsSave = new ToolStripButton();
            this.tsExport = new ToolStripButton();
            this.tree = new FileTreeView();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();

            this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] { this.tsSave, this.tsExport });
            this.toolStrip1.Name = "toolStrip1";

            this.tsSave.Image = Properties.Resources.tick_16;
            this.tsSave.Name = "tsSave";
            this.tsSave.Text = "保存(&S)";
            this.tsSave.Click += this.tsSave_Click;

            this.tsExport.Image = Properties.Resources.up_16;
            this.tsExport.Name = "tsExport";
            this.tsExport.Text = "导出为文本(&E)";
            this.tsExport.Click += (s, e) => ExportToFile();

            this.tree.Dock = DockStyle.Fill;
            this.tree.Name = "tree";

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tree);
            this.Controls.Add(this.toolStrip1);
            this.Name = "FileEditor";
            this.Size = new System.Drawing.Size(354, 242);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
