/*
 * Adds an entry to the host's tool menu once Connect runs; each click opens a separate editor
 * window, so several can be open together.
 */
using System.Windows.Forms;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.UI.EmbedShell;
using UPB3.ExternalEditor.Gmd.UI.Dialogs;
using UPB3.ExternalEditor.Gmd.Properties;

namespace UPB3.ExternalEditor.Gmd
{
	/// <summary>
	/// Adds a tool menu item that opens a new standalone editor window on each click.
	/// </summary>
	class GmdShell : ShellBase
	{
		public override void Connect()
		{
			var menuItem = new ToolStripMenuItem("GMD/TXD编辑器", Resources._079);
			menuItem.Click += this.menu_Click;
			this.MainForm.ToolbarToolMenu.DropDownItems.Add(menuItem);
		}

		private void menu_Click(object sender, System.EventArgs e)
		{
			// Show is non-modal, so the main form stays usable meanwhile.
			new StandaloneEditDialog().Show();
		}
		#region IBasicInfo
		/// <summary>
		/// Marked new, so code that sees this object as its base type gets the base Name and
		/// Description instead.
		/// </summary>
		public new string Name
		{
			get { return "GMD/TXD编辑器菜单"; }
		}

		public new string Description
		{
			get { return "提供辅助进行GMD/TXD编辑的菜单扩展"; }
		}

		public override System.Drawing.Image Icon
		{
			get { return Resources.icon; }
		}
		#endregion
	}
}
