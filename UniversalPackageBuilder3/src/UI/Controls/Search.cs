/*
 * A search bar with a text box for the key plus previous, next and clear buttons; it only raises
 * events and leaves the searching to the host. Enter in a non-empty box or the next button raises
 * RequestSearchNext, and the previous button raises RequestSearchPrevious. Emptying the box, by
 * typing or through the clear button, disables all three buttons and raises SearchCanceled. The
 * host turns the previous and next buttons on through IsSearchPrevEnabled and IsSearchNextEnabled,
 * and a search request enables the clear button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UniversalPackageBuilder3.UI.Controls
{
    /// <summary>
    /// 搜索控件
    /// </summary>
    public class Search : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox txtkey;
        private FSLib.Windows.Components.CueProvider cueProvider1;
        private FSLib.Windows.Controls.ButtonExtend btnPrevious;
        private FSLib.Windows.Controls.ButtonExtend btnNext;
        private FSLib.Windows.Controls.ButtonExtend btnSearch;

        public Search()
        {
            InitializeComponent();
            this.txtkey.KeyPress += new KeyPressEventHandler(txtkey_KeyPress);
        }

        void txtkey_KeyPress(object sender, KeyPressEventArgs e)
        {
            // '\r' is the Enter key; with an empty key it raises no search.
            if (e.KeyChar == '\r' && !this.txtkey.Text.IsNullOrEmpty())
            {
                this.OnRequestSearchNext();
            }
        }
        private void txtkey_TextChanged(object sender, EventArgs e)
        {
            // This is the only path to SearchCanceled here, so ResetSearch and the clear button
            // cancel by way of this text change.
            if (txtkey.Text.IsNullOrEmpty())
                OnSearchCancelled();
        }

        /// <summary>
        /// 搜索关键字
        /// </summary>
        public String SearchKey
        {
            get { return this.txtkey.Text; }
            set { this.txtkey.Text = value; }
        }

        /// <summary>
        /// 请求下一个搜索值
        /// </summary>
        public event EventHandler RequestSearchNext;

        /// <summary>
        /// 请求上一个搜索值
        /// </summary>
        public event EventHandler RequestSearchPrevious;

        /// <summary>
        /// 在搜索取消时发生
        /// </summary>
        public event EventHandler SearchCanceled;

        /// <summary>
        /// 引发 <seealso cref="RequestSearchNext"/> 事件
        /// </summary>
        protected virtual void OnRequestSearchNext()
        {
            // With no RequestSearchNext subscriber nothing happens, not even enabling the clear
            // button, whereas the previous path below enables it either way.
            if (RequestSearchNext == null)
                return;
            this.btnSearch.Enabled = true;
            RequestSearchNext(this, EventArgs.Empty);
        }

        /// <summary>
        /// 引发 <seealso cref="RequestSearchPrevious"/> 事件
        /// </summary>
        protected virtual void OnRequestSearchPrevious()
        {
            this.btnSearch.Enabled = true;
            if (RequestSearchPrevious != null)
                RequestSearchPrevious(this, EventArgs.Empty);
        }

        /// <summary>
        /// 引发 <seealso cref="SearchCanceled"/> 事件
        /// </summary>
        protected virtual void OnSearchCancelled()
        {
            // When raised from the text change the key is already empty, so a SearchCanceled
            // handler that re-enables the buttons through the properties still leaves them
            // disabled.
            this.btnNext.Enabled = 
            this.btnPrevious.Enabled = false;
            this.btnSearch.Enabled = false;
            if (this.SearchCanceled != null)
                SearchCanceled(this, EventArgs.Empty);
        }

        private void btnPrevious_Click(object sender, EventArgs e)
        {
            OnRequestSearchPrevious();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            OnRequestSearchNext();
        }

        /// <summary>
        /// 清除搜索关键字，恢复默认值
        /// </summary>
        public void ResetSearch()
        {
            // Clearing a non-empty key raises TextChanged, which leads to SearchCanceled.
            this.txtkey.Text = "";
        }

        /// <summary>
        /// 获取或设置一个值来指示向下查询是否可用
        /// </summary>
        public bool IsSearchNextEnabled
        {
            get { return this.btnNext.Enabled; }
            // The button can be enabled only while a key is present; e.g. with an empty box,
            // setting true still disables it.
            set { this.btnNext.Enabled = (!string.IsNullOrEmpty(this.txtkey.Text) && value); }
        }
        /// <summary>
        /// 获取或设置一个值来指示向上查询是否可用
        /// </summary>
        public bool IsSearchPrevEnabled
        {
            get { return this.btnPrevious.Enabled; }
            set { this.btnPrevious.Enabled = (!string.IsNullOrEmpty(this.txtkey.Text) && value); }
        }

        /// <summary>
        /// btnSearch, drawn with the delete image, clears the key rather than searching.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            ResetSearch();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All three buttons start disabled, are anchored to the right edge at x 169, 195 and 221,
        /// and sit beside a text box that stretches with the control and carries the cue text.
        /// </summary>
        private void InitializeComponent()
        {
            FSLib.Windows.Components.CueInfo cueInfo1 = new FSLib.Windows.Components.CueInfo(true);
            this.txtkey = new System.Windows.Forms.TextBox();
            this.cueProvider1 = new FSLib.Windows.Components.CueProvider();
            this.btnPrevious = new FSLib.Windows.Controls.ButtonExtend();
            this.btnNext = new FSLib.Windows.Controls.ButtonExtend();
            this.btnSearch = new FSLib.Windows.Controls.ButtonExtend();
            this.SuspendLayout();
            // 
            // txtkey
            // 
            this.txtkey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            cueInfo1.Text = "输入关键字查找....";
            this.cueProvider1.SetCue(this.txtkey, cueInfo1);
            this.txtkey.Location = new System.Drawing.Point(0, 1);
            this.txtkey.Name = "txtkey";
            this.txtkey.Size = new System.Drawing.Size(170, 21);
            this.txtkey.TabIndex = 0;
            this.txtkey.TextChanged += new System.EventHandler(this.txtkey_TextChanged);
            // 
            // btnPrevious
            // 
            this.btnPrevious.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrevious.Enabled = false;
            this.btnPrevious.Image = global::UniversalPackageBuilder3.Properties.Resources._132;
            this.btnPrevious.Location = new System.Drawing.Point(169, 0);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.ShowShield = false;
            this.btnPrevious.Size = new System.Drawing.Size(26, 23);
            this.btnPrevious.TabIndex = 1;
            this.btnPrevious.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNext.Enabled = false;
            this.btnNext.Image = global::UniversalPackageBuilder3.Properties.Resources._131;
            this.btnNext.Location = new System.Drawing.Point(195, 0);
            this.btnNext.Name = "btnNext";
            this.btnNext.ShowShield = false;
            this.btnNext.Size = new System.Drawing.Size(26, 23);
            this.btnNext.TabIndex = 2;
            this.btnNext.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnSearch
            // 
            this.btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSearch.Enabled = false;
            this.btnSearch.Image = global::UniversalPackageBuilder3.Properties.Resources.delete_16;
            this.btnSearch.Location = new System.Drawing.Point(221, 0);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.ShowShield = false;
            this.btnSearch.Size = new System.Drawing.Size(26, 23);
            this.btnSearch.TabIndex = 2;
            this.btnSearch.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // Search
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnPrevious);
            this.Controls.Add(this.txtkey);
            this.Name = "Search";
            this.Size = new System.Drawing.Size(250, 24);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
    }
