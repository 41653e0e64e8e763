/*
 * Context menu strip for the file list, adding nothing to its base.
 */
using FSLib.Windows.Controls.Common;

namespace UniversalPackageBuilder3.UI.Controls
{
    public class FileListContextMenu : FunctionalContextMenuStrip
    {
    }
}
