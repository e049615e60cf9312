/*
 * Finds the calculated member enclosing a tree node by walking from the node up through its
 * parents until one whose Tag is an MDXWithMemberNode turns up, returning its name or its parent
 * part, or null when no ancestor has one.
 */
using System.Windows.Forms;
using MDXParser;

namespace MDXStudio
{
    class CodeGenerator
    {
        public string GetCalcMemberName(TreeNode treeNode)
        {
            while (treeNode != null)
            {
                // Tags must be MDXNode or null; any other tag makes this cast throw.
                MDXNode node = (MDXNode)treeNode.Tag;

                if (node != null)
                {
                    // The exact type is compared, so a subclass of MDXWithMemberNode would not
                    // match.
                    if (node.GetType() == typeof(MDXWithMemberNode))
                    {
                        MDXWithMemberNode calcNode = (MDXWithMemberNode)node;
                        return calcNode.GetJustName();
                    }
                }

                treeNode = treeNode.Parent;
            }

            return null;
        }

        public string GetCalcMemberParentName(TreeNode treeNode)
        {
            while (treeNode != null)
            {
                MDXNode node = (MDXNode)treeNode.Tag;

                if (node != null)
                {
                    if (node.GetType() == typeof(MDXWithMemberNode))
                    {
                        MDXWithMemberNode calcNode = (MDXWithMemberNode)node;
                        return calcNode.GetParent();
                    }
                }

                treeNode = treeNode.Parent;
            }

            return null;
        }
    }
}
