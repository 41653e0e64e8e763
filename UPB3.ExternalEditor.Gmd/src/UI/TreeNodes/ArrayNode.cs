/*
 * Tree node for a GmdArray; its constructor adds one ElementNode child for each array element, in
 * order.
 */
namespace UPB3.ExternalEditor.Gmd.UI.TreeNodes
{
    class ArrayNode : NodeBase
    {
        public ArrayNode(GmdFile file, GmdNodeBase node) : base(file, node)
        {
            var arr = node as GmdArray;
            foreach (GmdArrayElement item in arr.Nodes)
            {
                Nodes.Add(new ElementNode(File, item));
            }
        }
    }
}
