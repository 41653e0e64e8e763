namespace UniversalPackageBuilder3.UI.Dialogs.OptionPanel
{
    partial class GeneralOption
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.chkPreventPosition = new System.Windows.Forms.CheckBox();
            this.chkKeepFocus = new System.Windows.Forms.CheckBox();
            this.chkShowDiagnosticsInfo = new System.Windows.Forms.CheckBox();
            this.chkUsingNaturalSorting = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // chkPreventPosition
            // 
            this.chkPreventPosition.AutoSize = true;
            this.chkPreventPosition.Location = new System.Drawing.Point(20, 16);
            this.chkPreventPosition.Name = "chkPreventPosition";
            this.chkPreventPosition.Size = new System.Drawing.Size(144, 16);
            this.chkPreventPosition.TabIndex = 0;
            this.chkPreventPosition.Text = "记住窗口的位置和大小";
            this.chkPreventPosition.UseVisualStyleBackColor = true;
            // 
            // chkKeepFocus
            // 
            this.chkKeepFocus.AutoSize = true;
            this.chkKeepFocus.Location = new System.Drawing.Point(20, 38);
            this.chkKeepFocus.Name = "chkKeepFocus";
            this.chkKeepFocus.Size = new System.Drawing.Size(192, 16);
            this.chkKeepFocus.TabIndex = 1;
            this.chkKeepFocus.Text = "在文件树列表中浏览时保持焦点";
            this.chkKeepFocus.UseVisualStyleBackColor = true;
            // 
            // chkShowDiagnosticsInfo
            // 
            this.chkShowDiagnosticsInfo.AutoSize = true;
            this.chkShowDiagnosticsInfo.Location = new System.Drawing.Point(20, 60);
            this.chkShowDiagnosticsInfo.Name = "chkShowDiagnosticsInfo";
            this.chkShowDiagnosticsInfo.Size = new System.Drawing.Size(240, 16);
            this.chkShowDiagnosticsInfo.TabIndex = 2;
            this.chkShowDiagnosticsInfo.Text = "将程序运行的状态信息也记录到日志窗口";
            this.chkShowDiagnosticsInfo.UseVisualStyleBackColor = true;
            // 
            // chkUsingNaturalSorting
            // 
            this.chkUsingNaturalSorting.AutoSize = true;
            this.chkUsingNaturalSorting.Location = new System.Drawing.Point(20, 82);
            this.chkUsingNaturalSorting.Name = "chkUsingNaturalSorting";
            this.chkUsingNaturalSorting.Size = new System.Drawing.Size(372, 16);
            this.chkUsingNaturalSorting.TabIndex = 3;
            this.chkUsingNaturalSorting.Text = "文件列表使用自然排序(1,2,10 将排序为 1,2,10 而不是 1,10,2)";
            this.chkUsingNaturalSorting.UseVisualStyleBackColor = true;
            // 
            // GeneralOption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkUsingNaturalSorting);
            this.Controls.Add(this.chkShowDiagnosticsInfo);
            this.Controls.Add(this.chkKeepFocus);
            this.Controls.Add(this.chkPreventPosition);
            this.DisplayText = "常规选项";
            this.Name = "GeneralOption";
            this.Size = new System.Drawing.Size(423, 271);
            this.Load += new System.EventHandler(this.GeneralOption_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkPreventPosition;
        private System.Windows.Forms.CheckBox chkKeepFocus;
        private System.Windows.Forms.CheckBox chkShowDiagnosticsInfo;
        private System.Windows.Forms.CheckBox chkUsingNaturalSorting;
    }
}
