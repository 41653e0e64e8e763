namespace UniversalPackageBuilder3.UI.Dialogs.OptionPanel
{
    partial class ExternalEditor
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
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnEdit = new FSLib.Windows.Controls.ButtonExtend();
            this.btnDelete = new FSLib.Windows.Controls.ButtonExtend();
            this.btnAdd = new FSLib.Windows.Controls.ButtonExtend();
            this.editList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnEdit);
            this.panel1.Controls.Add(this.btnDelete);
            this.panel1.Controls.Add(this.btnAdd);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 219);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(361, 29);
            this.panel1.TabIndex = 0;
            // 
            // btnEdit
            // 
            this.btnEdit.Enabled = false;
            this.btnEdit.Image = global::UniversalPackageBuilder3.Properties.Resources.pencil_16;
            this.btnEdit.Location = new System.Drawing.Point(82, 2);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.ShowShield = false;
            this.btnEdit.Size = new System.Drawing.Size(72, 25);
            this.btnEdit.TabIndex = 0;
            this.btnEdit.Text = "编辑";
            this.btnEdit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = global::UniversalPackageBuilder3.Properties.Resources.delete_16;
            this.btnDelete.Location = new System.Drawing.Point(160, 2);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.ShowShield = false;
            this.btnDelete.Size = new System.Drawing.Size(72, 25);
            this.btnDelete.TabIndex = 0;
            this.btnDelete.Text = "删除";
            this.btnDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Image = global::UniversalPackageBuilder3.Properties.Resources.plus_16;
            this.btnAdd.Location = new System.Drawing.Point(4, 2);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.ShowShield = false;
            this.btnAdd.Size = new System.Drawing.Size(72, 25);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.Text = "添加";
            this.btnAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // editList
            // 
            this.editList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.editList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editList.FullRowSelect = true;
            this.editList.Location = new System.Drawing.Point(0, 0);
            this.editList.Name = "editList";
            this.editList.Size = new System.Drawing.Size(361, 219);
            this.editList.SmallImageList = this.imageList1;
            this.editList.TabIndex = 1;
            this.editList.UseCompatibleStateImageBehavior = false;
            this.editList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "扩展名";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "程序路径";
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "参数";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(1, 20);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ExternalEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BigImage = global::UniversalPackageBuilder3.Properties.Resources.pencil_32;
            this.Controls.Add(this.editList);
            this.Controls.Add(this.panel1);
            this.DisplayText = "外部编辑器";
            this.Image = global::UniversalPackageBuilder3.Properties.Resources.pencil_16;
            this.Name = "ExternalEditor";
            this.Size = new System.Drawing.Size(361, 248);
            this.Load += new System.EventHandler(this.ExternalEditor_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private FSLib.Windows.Controls.ButtonExtend btnDelete;
        private FSLib.Windows.Controls.ButtonExtend btnAdd;
        private System.Windows.Forms.ListView editList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private FSLib.Windows.Controls.ButtonExtend btnEdit;
        private System.Windows.Forms.ImageList imageList1;
    }
}
