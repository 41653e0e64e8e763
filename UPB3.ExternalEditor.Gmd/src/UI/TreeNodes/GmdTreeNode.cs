
namespace UPB3.ExternalEditor.Gmd.UI.TreeNodes
{
    /// <summary>
    /// Tree node that corresponds to a .gmd file.
    /// </summary>
    internal class GmdTreeNode : NodeBase
    {
        /// <summary>
        /// Adds no state of its own; file and element go straight to NodeBase.
        /// </summary>
        public GmdTreeNode(GmdFile file, GmdNodeBase node) : base(file, node)
        {
        }
    }
}
