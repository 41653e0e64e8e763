/*
 * Flags for tree node kinds, one bit each, so they can be combined.
 */
using System;

namespace UniversalPackageBuilder3.UI.Controls
{
    [Flags]
    public enum NodeType
    {
        DetailFileNode = 0x1,
        FolderNode = 0x2,
        PackageNode = 0x4
    }
}
