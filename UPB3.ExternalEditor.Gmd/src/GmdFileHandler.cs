/*
 * Plugs the GMD/TXD editor into the host: it reports the node type and file extensions it
 * previews, supplies a name, description and icon, and creates a FileEditor bound back to this
 * handler.
 */
using System.Drawing;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.UI.Controls;
using UPB3.ExternalEditor.Gmd.Properties;
using UPB3.ExternalEditor.Gmd.UI;

namespace UPB3.ExternalEditor.Gmd
{
	public class GmdFileHandler : BasicInfo, IPreviewHandler
	{
		private UniversalPackageBuilder3.MainForm _mainForm;
		public NodeType PreviewType { get { return UniversalPackageBuilder3.UI.Controls.NodeType.DetailFileNode; } }

		public string[] SupportExtensions { get { return new[] { "gmd", "txd" }; } }

		public IPreviewControl CreatePreview(UniversalPackageBuilder3.MainForm parentForm)
		{
			// Keeps only the most recent host form; each call replaces it and returns a new
			// editor.
			this._mainForm = parentForm;
			return new FileEditor() { PreviewHandler = this };
		}
		#region IBasicInfo
		public string Name
		{
			get { return "GMD&TXD文件"; }
		}
		public string Description
		{
			get { return "提供对GMD/TXD类加密配置文件的编辑支持"; }
		}

		public override Image Icon
		{
			get { return Resources.icon; }
		}

		#endregion
	}
}
