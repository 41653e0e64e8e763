/*
 * Preview handlers declare their NodeType and supported extensions, and build IPreviewControl
 * instances for a MainForm.
 */
using UniversalPackageBuilder3.UI.Controls;

namespace UniversalPackageBuilder3.Processor
{
    public interface IPreviewHandler : IBasicInfo
    {
        NodeType PreviewType { get; }
        string[] SupportExtensions { get; }
        IPreviewControl CreatePreview(MainForm parentForm);
    }
}
