/*
 * Option panel that lists the configured external editors and edits them through
 * ExternalEditorInfoEditor, writing each change straight into
 * Config.Current.ExternalEditorManager. Each list row keeps its Configuration.ExternalEditor in
 * Tag, which is how delete and edit find the manager's object. Load fills the rows from the
 * manager's List, and the edit and delete buttons follow whether any row is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder3.Configuration;

namespace UniversalPackageBuilder3.UI.Dialogs.OptionPanel
{
    public partial class ExternalEditor : FSLib.Windows.Forms.OptionConfigForm.AbstractOptionConfigUI
    {
        public ExternalEditor()
        {
            InitializeComponent();
            this.editList.SelectedIndexChanged += new EventHandler(editList_SelectedIndexChanged);
        }

        void editList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both buttons share one rule: they are enabled while at least one row is selected.
            this.btnEdit.Enabled = this.btnDelete.Enabled = this.editList.SelectedItems.Count > 0;
        }

        private void ExternalEditor_Load(object sender, EventArgs e)
        {
            Config.Current.ExternalEditorManager.List.ForEach(this.AddEditorToList);
            this.editList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            ExternalEditorInfoEditor editor = new ExternalEditorInfoEditor();
            if (editor.ShowDialog() == DialogResult.OK)
            {
                this.AddEditorToList(editor.Editor);
                this.editList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                Config.Current.ExternalEditorManager.Add(editor.Editor);
            }
        }

        /// <summary>
        /// The type is fully qualified because this panel class is also named ExternalEditor. The
        /// row's columns are extension, program path and argument, in that order.
        /// </summary>
        private void AddEditorToList(UniversalPackageBuilder3.Configuration.ExternalEditor editor)
        {
            ListViewItem viewItem = new ListViewItem(editor.Extension) { Tag = editor };
            viewItem.SubItems.Add(editor.ExecuteFile);
            viewItem.SubItems.Add(editor.Argument);
            this.editList.Items.Add(viewItem);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The selection is copied to an array before rows are removed, since removing items
            // changes SelectedItems.
            ListViewItem[] selectedItems = this.editList.SelectedItems.Cast<ListViewItem>().ToArray();
            if (selectedItems.Length == 0) return;
            selectedItems.ForEach(s =>
            {
                Config.Current.ExternalEditorManager.Remove(s.Tag as UniversalPackageBuilder3.Configuration.ExternalEditor);
                this.editList.Items.Remove(s);
            });
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            ListViewItem[] selectedItems = this.editList.SelectedItems.Cast<ListViewItem>().ToArray();
            if (selectedItems.Length == 0) return;
            ExternalEditorInfoEditor editor = new ExternalEditorInfoEditor();
            // When several rows are selected, only the first is edited, and the dialog starts with
            // that row's editor object.
            editor.Editor = selectedItems[0].Tag as UniversalPackageBuilder3.Configuration.ExternalEditor;
            if (editor.ShowDialog() == DialogResult.OK)
            {
                ListViewItem item = selectedItems[0];
                // The three subitems match the column order set in AddEditorToList.
                item.SubItems[0].Text = editor.Editor.Extension;
                item.SubItems[1].Text = editor.Editor.ExecuteFile;
                item.SubItems[2].Text = editor.Editor.Argument;
                this.editList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                Config.Current.ExternalEditorManager.Add(editor.Editor);
            }

        }
    }
}
