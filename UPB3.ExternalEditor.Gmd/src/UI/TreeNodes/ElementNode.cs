/*
 * Tree node for one array element; its children come from passing the element's nodes to
 * AppendChildren.
 */
namespace UPB3.ExternalEditor.Gmd.UI.TreeNodes
{
    class ElementNode : NodeBase
    {
        public ElementNode(GmdFile file, GmdNodeBase node) : base(file, node)
        {
            var element = node as GmdArrayElement;
            AppendChildren(this, element.Nodes);
        }
    }
}
