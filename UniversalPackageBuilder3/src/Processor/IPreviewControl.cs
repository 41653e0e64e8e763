/*
 * Preview contract: a control exposes a WinForms Control, is refreshed from a package and a
 * FileNodeBase, and keeps a settable link back to its IPreviewHandler.
 */
using System.Windows.Forms;
using UniversalPackageBuilder3.UI.Controls;

namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 预览控件的基本接口
    /// </summary>
    public interface IPreviewControl
    {
        /// <summary>
        /// 获取预览控件。
        /// </summary>
        Control PreviewControl { get; }
        /// <summary>
        /// 更新预览控件。
        /// </summary>
        void UpdatePreview(IPackage package, FileNodeBase nodeBase);
        IPreviewHandler PreviewHandler { get; set; }
        void BeforeUpdatePreview();
    }
}
