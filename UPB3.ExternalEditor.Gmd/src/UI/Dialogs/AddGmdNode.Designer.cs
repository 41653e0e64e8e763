namespace UPB3.ExternalEditor.Gmd.UI.Dialogs
{
    partial class AddGmdNode
    {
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radHex = new System.Windows.Forms.RadioButton();
            this.radValue = new System.Windows.Forms.RadioButton();
            this.txtHex = new System.Windows.Forms.TextBox();
            this.txtValue = new System.Windows.Forms.TextBox();
            this.cbType = new System.Windows.Forms.ComboBox();
            this.txtName = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(16, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "数值类型";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(16, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "节点名称";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radHex);
            this.panel1.Controls.Add(this.radValue);
            this.panel1.Controls.Add(this.txtHex);
            this.panel1.Controls.Add(this.txtValue);
            this.panel1.Location = new System.Drawing.Point(12, 65);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(441, 58);
            this.panel1.TabIndex = 1;
            // 
            // radHex
            // 
            this.radHex.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.radHex.Location = new System.Drawing.Point(6, 32);
            this.radHex.Name = "radHex";
            this.radHex.Size = new System.Drawing.Size(89, 16);
            this.radHex.TabIndex = 2;
            this.radHex.Text = "十六进制";
            this.radHex.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.radHex.UseVisualStyleBackColor = true;
            // 
            // radValue
            // 
            this.radValue.Checked = true;
            this.radValue.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.radValue.Location = new System.Drawing.Point(6, 6);
            this.radValue.Name = "radValue";
            this.radValue.Size = new System.Drawing.Size(89, 16);
            this.radValue.TabIndex = 0;
            this.radValue.TabStop = true;
            this.radValue.Text = "实际值";
            this.radValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.radValue.UseVisualStyleBackColor = true;
            // 
            // txtHex
            // 
            this.txtHex.Enabled = false;
            this.txtHex.Location = new System.Drawing.Point(102, 31);
            this.txtHex.Name = "txtHex";
            this.txtHex.Size = new System.Drawing.Size(325, 21);
            this.txtHex.TabIndex = 3;
            // 
            // txtValue
            // 
            this.txtValue.Location = new System.Drawing.Point(102, 5);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(325, 21);
            this.txtValue.TabIndex = 1;
            // 
            // cbType
            // 
            this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbType.FormattingEnabled = true;
            this.cbType.Items.AddRange(new object[] {
            "<节点>",
            "<数组>",
            "<属性> 逻辑值",
            "<属性> 字节",
            "<属性> 字符",
            "<属性> Word (双字节无符号整数)",
            "<属性> Short  (双字节有符号整数)",
            "<属性> DWord (四字节无符号整数)",
            "<属性> INT  (四字节有符号整数)",
            "<属性> Int64  (八字节有符号整数)",
            "<属性> UInt64  (八字节无符号整数)",
            "<属性> String (字符串)",
            "<属性> Double (浮点数)",
            "<属性> 坐标/大小 (X,Y/Width,Height)",
            "<属性> Padding/Margin (四个逗号隔开的整数数值)",
            "<属性> Buffer (十六进制数组)"});
            this.cbType.Location = new System.Drawing.Point(114, 20);
            this.cbType.Name = "cbType";
            this.cbType.Size = new System.Drawing.Size(325, 20);
            this.cbType.TabIndex = 0;
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(114, 43);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(325, 21);
            this.txtName.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Image = global::UPB3.ExternalEditor.Gmd.Properties.Resources.tick_16;
            this.btnOk.Location = new System.Drawing.Point(228, 129);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(102, 33);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "确定(&O)";
            this.btnOk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnOk.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Image = global::UPB3.ExternalEditor.Gmd.Properties.Resources.block_16;
            this.btnCancel.Location = new System.Drawing.Point(337, 129);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(102, 33);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // AddGmdNode
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(466, 174);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.cbType);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddGmdNode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "添加节点";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox cbType;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.TextBox txtHex;
        private System.Windows.Forms.TextBox txtValue;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.RadioButton radHex;
        private System.Windows.Forms.RadioButton radValue;
    }
}
