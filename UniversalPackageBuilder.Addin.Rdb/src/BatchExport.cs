/*
 * Batch-unpacks every .rdb file found under a source folder, each into a fresh folder, and can
 * then decode the .gft files inside those folders. btnRun_Click copies the form's choices into
 * fields, checks the folders, and runs WorkThread inside a WaitingDialog. WorkThread reads those
 * fields rather than the controls, except for the keep-structure checkbox. For each file it picks
 * a target folder, hands it to an RdbFileHandler, and waits on _loadFinished, which the handler's
 * two event callbacks set. The success callback also records each target folder, and the optional
 * GFT pass later scans those folders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Forms;
using UniversalPackageBuilder.Addin.Rdb.Properties;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3;

namespace UniversalPackageBuilder.Addin.Rdb
{
    public class BatchExport : FunctionalForm
    {
        /// <summary>
        /// Starts signalled. WorkThread resets it before each LoadPackage and waits on it, so
        /// packages open one at a time and TargetPath stays fixed until the PackageOpened handler
        /// has read it.
        /// </summary>
        private System.Threading.AutoResetEvent _loadFinished = new System.Threading.AutoResetEvent(true);

        /// <summary>
        /// The two handlers keep related options consistent: fsDest is usable only when the
        /// specified-folder button is on, and the delete option only when conversion is on. The
        /// designer's start state matches this, with fsDest disabled, rbDestSame checked and
        /// chkConvertGft checked.
        /// </summary>
        public BatchExport()
        {
            InitializeComponent();
            rbDestSpec.CheckedChanged += (s, e) => fsDest.Enabled = rbDestSpec.Checked;
            chkConvertGft.CheckedChanged += (s, e) => chkDeleteGft.Enabled = chkConvertGft.Checked;
        }

        /// <summary>
        /// _src through _deleteAfterConvert are snapshots taken in btnRun_Click before the worker
        /// starts, so WorkThread does not read these controls.
        /// </summary>
        private string _src;
        private string _dest;
        private bool _convGftFile;
        private bool _deleteAfterConvert;
        /// <summary>
        /// Replaced on every WorkThread run, and the event lambdas read TargetPath from this field.
        /// </summary>
        private RdbFileHandler _handler;

        private void BatchExport_Load(object sender, EventArgs e)
        {
            // Prefills the source folder from the shared collection entry "qq", or uses an empty
            // string when the entry is null.
            fsSrc.SelectedPath = RdbShell.PathCollection["qq"] ?? "";
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            _src = fsSrc.SelectedPath;
            // A null destination means same-directory mode; later steps branch on this null.
            _dest = rbDestSame.Checked ? null : fsDest.SelectedPath;
            _convGftFile = chkConvertGft.Checked;
            _deleteAfterConvert = chkDeleteGft.Checked;
            // An empty or mistyped source fails here, and the dialog stays open for correction.
            if (!System.IO.Directory.Exists(_src))
            {
                Information("请指定源目录！");
                return;
            }
            // Checked only in specified-folder mode, because _dest is null in same-folder mode.
            if (_dest != null && !System.IO.Directory.Exists(_dest))
            {
                Information("请指定目标目录！");
                return;
            }
            // WorkThread runs under the waiting dialog. An exception there ends up in
            // dlg.Exception, which is logged, and the form closes either way.
            var dlg = new WaitingDialog() { WorkerCallback = WorkThread };
            dlg.ShowDialog();
            if (dlg.Exception != null)
                UpbLogging.Log(LogLevel.Error, dlg.Exception.ToString());
            // Runs after the dialog returns, whether the work finished or threw.
            Close();
        }

        private void WorkThread(object sender, IWaitingDialog dlg)
        {
            var folderList = new List<string>();
            // A new handler per run, so these subscriptions do not pile up across runs.
            _handler = new RdbFileHandler();
            _handler.PackageOpened += (s, e) =>
            {
                // Only successfully opened packages are listed, so failed ones are never scanned
                // for GFT files.
                folderList.Add(_handler.TargetPath);
                _loadFinished.Set();
            };
            _handler.PackageOpenFailed += (s, e) =>
            {
                // The message box is shown on the form's thread, then the wait is released so the
                // loop moves on to the next file.
                ControlExtensionMethods.Invoke(this, new Action<string>(p => Information(p + " 打开失败！")), e.Path);
                _loadFinished.Set();
            };

            // 收集文件名
            dlg.Title = "准备中...";
            dlg.Information = "正在搜索RDB文件……";
            // Filters what IOUtility.GetAllFiles returns for _src down to names ending in .rdb, in
            // any letter case. ToArray fixes the count used for ProgressMax.
            var files = IOUtility.GetAllFiles(_src).Where(s => s.EndsWith(".rdb", StringComparison.OrdinalIgnoreCase)).ToArray();
            dlg.Title = "正在解包RDB文件";
            dlg.ProgressMax = files.Length;
            for (int i = 0; i < files.Length; i++)
            {
                dlg.Information = "正在处理 " + System.IO.Path.GetFileName(files[i]);
                // One-based, so the last file brings Progress up to ProgressMax.
                dlg.Progress = i + 1;
                // Base folder name without extension. In same-folder mode "D:\in\a\b.rdb" becomes
                // "D:\in\a\b". In specified mode with "E:\out" and keep-structure off, it becomes
                // "E:\out\b".
                var path = System.IO.Path.GetFileNameWithoutExtension(files[i]);
                if (_dest == null)
                {
                    // 如果使用同目录模式，将解压到“文件路径+文件名”的位置
                    path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(files[i]), path);
                }
                else
                {
                    //将解压到“选定目录+相对文件夹位置+文件名”的位置 如果“保留目录结构”选项未选择将直接导出到目标目录
                    if (chkExportKeepStructure.Checked)
                    {
                        // Turns the full path into one relative to the source root, without the
                        // extension. For example, _src "D:\in" and file "D:\in\a\b.rdb" give
                        // "a\b". Trim makes this work whether or not _src ends with a separator.
                        path = System.IO.Path.ChangeExtension(files[i].Remove(0, _src.Length).Trim('\\', '/'), null);

                    }
                    // Without keep-structure, "x\b.rdb" and "y\b.rdb" both map to "E:\out\b", and
                    // the suffix loop below tells them apart.
                    path = System.IO.Path.Combine(_dest, path);
                }
                var targetPath = path;
                int counter = 1;
                // Never reuses an existing folder: "x" becomes "x (1)", then "x (2)", and so on.
                while (System.IO.Directory.Exists(targetPath))
                {
                    // For example, if "E:\out\b" and "E:\out\b (1)" both exist, the target becomes
                    // "E:\out\b (2)". The check runs against the disk, so folders made by earlier
                    // files in this run count too.
                    targetPath = string.Format("{0} ({1})", path, counter++);
                }
                // Reset comes before LoadPackage. If the handler raises its event during that
                // call, the Set is then not lost and WaitOne returns at once.
                _loadFinished.Reset();
                _handler.TargetPath = targetPath;
                _handler.LoadPackage(files[i], Env.OpenFileRead(files[i]));
                // Blocks until PackageOpened or PackageOpenFailed sets the event.
                _loadFinished.WaitOne();
            }
            // Runs only after every package has been processed, over the folders gathered by
            // PackageOpened.
            if (_convGftFile)
            {
                var gftFiles = new List<string>();
                dlg.Title = "正在准备中...";
                dlg.Information = "正在扫描GFT文件....";
                dlg.Progress = 0;
                // Zero maximum while scanning, since the file count is not known yet.
                dlg.ProgressMax = 0;
                //遍历文件夹列表并添加该目录下所有文件到文件列表
                for (int i = 0; i < folderList.Count; i++)
                {
                    // Skips folders that do not exist on disk.
                    if (System.IO.Directory.Exists(folderList[i]))
                    {
                        gftFiles.AddRange(System.IO.Directory.GetFiles(folderList[i], "*.gft", System.IO.SearchOption.AllDirectories));
                    }
                }
                // With no GFT files found, the loop below is skipped but the completion message
                // still appears.
                dlg.ProgressMax = gftFiles.Count;
                dlg.Title = "正在转换GFT...";
                for (int i = 0; i < gftFiles.Count; i++)
                {
                    var file = gftFiles[i];
                    dlg.Progress = i + 1;
                    dlg.Information = "正在处理 " + System.IO.Path.GetFileName(file);
                    string ext;
                    // ext comes back from the decoder and is passed straight to ChangeExtension
                    // below.
                    var buffer = GftProcessor.ConvertToDataBuffer(file, out ext);
                    // The decoder decides the extension, so "a.gft" becomes e.g. "a.png" beside
                    // it. A same-named file is overwritten.
                    System.IO.File.WriteAllBytes(System.IO.Path.ChangeExtension(file, ext), buffer);
                    // The delete runs only after the write returned. An exception stops the whole
                    // loop.
                    if (_deleteAfterConvert)
                        System.IO.File.Delete(file);
                }
                dlg.Title = "已完成";
                dlg.Information = "全部操作完成！";
                // The completion message appears only when GFT conversion was selected.
                ControlExtensionMethods.Invoke(this, new Action(() => Information("完成 :-)")));
            }
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent here never assigns components, so it stays null and only the
            // base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.fsDest = new FSLib.Windows.Controls.FolderSelector();
            this.rbDestSpec = new System.Windows.Forms.RadioButton();
            this.rbDestSame = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkDeleteGft = new System.Windows.Forms.CheckBox();
            this.chkConvertGft = new System.Windows.Forms.CheckBox();
            this.btnRun = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.fsSrc = new FSLib.Windows.Controls.FolderSelector();
            this.chkExportKeepStructure = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "源目录";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.fsDest);
            this.groupBox1.Controls.Add(this.rbDestSpec);
            this.groupBox1.Controls.Add(this.rbDestSame);
            this.groupBox1.Location = new System.Drawing.Point(11, 35);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(401, 68);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "输出目标";
            // 
            // fsDest
            // 
            this.fsDest.BrowserButtonText = "浏览(&B)..";
            this.fsDest.BrowserDescription = "";
            this.fsDest.Enabled = false;
            this.fsDest.Location = new System.Drawing.Point(83, 37);
            this.fsDest.Name = "fsDest";
            this.fsDest.SelectedPath = "";
            this.fsDest.ShowNewFolderButton = true;
            this.fsDest.Size = new System.Drawing.Size(312, 21);
            this.fsDest.TabIndex = 4;
            // 
            // rbDestSpec
            // 
            this.rbDestSpec.AutoSize = true;
            this.rbDestSpec.Location = new System.Drawing.Point(6, 42);
            this.rbDestSpec.Name = "rbDestSpec";
            this.rbDestSpec.Size = new System.Drawing.Size(71, 16);
            this.rbDestSpec.TabIndex = 0;
            this.rbDestSpec.Text = "指定目录";
            this.rbDestSpec.UseVisualStyleBackColor = true;
            // 
            // rbDestSame
            // 
            this.rbDestSame.AutoSize = true;
            this.rbDestSame.Checked = true;
            this.rbDestSame.Location = new System.Drawing.Point(6, 20);
            this.rbDestSame.Name = "rbDestSame";
            this.rbDestSame.Size = new System.Drawing.Size(59, 16);
            this.rbDestSame.TabIndex = 0;
            this.rbDestSame.TabStop = true;
            this.rbDestSame.Text = "同目录";
            this.rbDestSame.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkExportKeepStructure);
            this.groupBox2.Controls.Add(this.chkDeleteGft);
            this.groupBox2.Controls.Add(this.chkConvertGft);
            this.groupBox2.Location = new System.Drawing.Point(12, 107);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(228, 69);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "选项";
            // 
            // chkDeleteGft
            // 
            this.chkDeleteGft.AutoSize = true;
            this.chkDeleteGft.Location = new System.Drawing.Point(6, 42);
            this.chkDeleteGft.Name = "chkDeleteGft";
            this.chkDeleteGft.Size = new System.Drawing.Size(102, 16);
            this.chkDeleteGft.TabIndex = 1;
            this.chkDeleteGft.Text = "GFT转换后删除";
            this.chkDeleteGft.UseVisualStyleBackColor = true;
            // 
            // chkConvertGft
            // 
            this.chkConvertGft.AutoSize = true;
            this.chkConvertGft.Checked = true;
            this.chkConvertGft.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkConvertGft.Location = new System.Drawing.Point(6, 20);
            this.chkConvertGft.Name = "chkConvertGft";
            this.chkConvertGft.Size = new System.Drawing.Size(90, 16);
            this.chkConvertGft.TabIndex = 0;
            this.chkConvertGft.Text = "转换GFT文件";
            this.chkConvertGft.UseVisualStyleBackColor = true;
            // 
            // btnRun
            // 
            this.btnRun.Image = global::UniversalPackageBuilder.Addin.Rdb.Properties.Resources.tick_16;
            this.btnRun.Location = new System.Drawing.Point(246, 134);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(79, 37);
            this.btnRun.TabIndex = 3;
            this.btnRun.Text = "确定";
            this.btnRun.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Image = global::UniversalPackageBuilder.Addin.Rdb.Properties.Resources.block_16;
            this.btnCancel.Location = new System.Drawing.Point(331, 134);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(79, 37);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // fsSrc
            // 
            this.fsSrc.BrowserButtonText = "浏览(&B)..";
            this.fsSrc.BrowserDescription = "";
            this.fsSrc.Location = new System.Drawing.Point(59, 5);
            this.fsSrc.Name = "fsSrc";
            this.fsSrc.SelectedPath = "";
            this.fsSrc.ShowNewFolderButton = true;
            this.fsSrc.Size = new System.Drawing.Size(350, 21);
            this.fsSrc.TabIndex = 4;
            // 
            // chkExportKeepStructure
            // 
            this.chkExportKeepStructure.AutoSize = true;
            this.chkExportKeepStructure.Checked = true;
            this.chkExportKeepStructure.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkExportKeepStructure.Location = new System.Drawing.Point(114, 20);
            this.chkExportKeepStructure.Name = "chkExportKeepStructure";
            this.chkExportKeepStructure.Size = new System.Drawing.Size(108, 16);
            this.chkExportKeepStructure.TabIndex = 2;
            this.chkExportKeepStructure.Text = "按目录结构解包";
            this.chkExportKeepStructure.UseVisualStyleBackColor = true;
            // 
            // BatchExport
            // 
            this.AcceptButton = this.btnRun;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(422, 183);
            this.ControlBox = false;
            this.Controls.Add(this.fsSrc);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BatchExport";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "批量导出RDB";
            this.Load += new System.EventHandler(this.BatchExport_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbDestSpec;
        private System.Windows.Forms.RadioButton rbDestSame;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkConvertGft;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Its Enabled state is driven by rbDestSpec through the constructor's handler.
        /// </summary>
        private FSLib.Windows.Controls.FolderSelector fsDest;
        private FSLib.Windows.Controls.FolderSelector fsSrc;
        private System.Windows.Forms.CheckBox chkDeleteGft;
        private System.Windows.Forms.CheckBox chkExportKeepStructure;
    }
}
