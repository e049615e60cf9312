/*
 * Checks that a watch on a piece of a calculated member's expression finds the member that holds
 * it and rebuilds into a query that parses again. The fixture parses one query with two calculated
 * members and mirrors its node tree into WinForms TreeNodes, each Tag holding its MDX node, so
 * nodes can be found by their debug MDX text. Watch passes a found node's expression and its
 * calculated-member names to one shared DebugWatch, then builds and re-parses the watch query, so
 * watches pile up within a test. xUnit makes a new instance for each test, so every test starts
 * with an empty watch.
 */
using System.Windows.Forms;
using MDXParser;
using Xunit;

namespace MDXStudio.Tests
{
    public class DebugWatchTests
    {
        const string Query = "WITH MEMBER [Measures].[M] AS Sum(Filter([Product].[Category].Members, [Measures].[Amount] > 100), [Measures].[Amount]) * 2 " +
            "MEMBER [Product].[P] AS [Measures].[Amount] + 1 SELECT {[Measures].[M]} ON 0 FROM [Sales]";
        /// <summary>
        /// Field initializers run again for each test instance, so no test sees a parse tree or
        /// watch state left by another.
        /// </summary>
        MDXSelectNode m_Select = (MDXSelectNode)new Parser(Query, null).Parse();
        TreeNode m_Root;
        CodeGenerator m_Generator = new CodeGenerator();
        DebugWatch m_Watch = new DebugWatch();

        public DebugWatchTests()
        {
            // The throwaway parent only supplies a collection to add to; m_Root is the TreeNode
            // for the SELECT node itself.
            m_Root = Add(new TreeNode().Nodes, m_Select);
        }

        // As the main form fills the Parse Tree
        static TreeNode Add(TreeNodeCollection nodes, MDXNode node)
        {
            TreeNode treeNode = nodes.Add(node.GetLabel());
            treeNode.Tag = node;
            foreach (MDXNode child in node.GetChildren())
            {
                Add(treeNode.Nodes, child);
            }
            return treeNode;
        }

        static TreeNode Find(TreeNode treeNode, string mdx)
        {
            // The search is depth-first in pre-order and returns the first node whose debug MDX
            // matches exactly, or null when none does.
            if (((MDXNode)treeNode.Tag).GetDebugMDX() == mdx)
            {
                return treeNode;
            }
            foreach (TreeNode child in treeNode.Nodes)
            {
                TreeNode found = Find(child, mdx);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Adds a watch of the node as the main form does; returns the re-parsed watch query
        MDXSelectNode Watch(string mdx)
        {
            TreeNode treeNode = Find(m_Root, mdx);
            m_Watch.Update((MDXExpNode)treeNode.Tag, m_Generator.GetCalcMemberParentName(treeNode), m_Generator.GetCalcMemberName(treeNode), false);
            // The watch query is built from the original select and its cube name, then parsed
            // back, so the result is also checked to be valid MDX.
            return (MDXSelectNode)new Parser(m_Watch.BuildMDX(m_Select, m_Select.Cube), null).Parse();
        }

        [Fact]
        public void FindsCalculatedMember()
        {
            TreeNode inner = Find(m_Root, "[Measures].[Amount] > 100");
            // The comparison lies inside Filter inside M's definition, so the enclosing member is
            // found through the ancestors: name M, parent [Measures]. The axis set belongs to no
            // calculated member, so both names come back null.
            Assert.Equal("M", m_Generator.GetCalcMemberName(inner));
            Assert.Equal("[Measures]", m_Generator.GetCalcMemberParentName(inner));
            TreeNode axis = Find(m_Root, "{[Measures].[M]}");
            Assert.Null(m_Generator.GetCalcMemberName(axis));
            Assert.Null(m_Generator.GetCalcMemberParentName(axis));
        }

        [Fact]
        public void WatchesGetUniqueNames()
        {
            MDXSelectNode watch = Watch("Sum(Filter([Product].[Category].Members, [Measures].[Amount] > 100), [Measures].[Amount]) * 2");
            Assert.Equal("{[Measures].[M]}", Assert.Single(watch.Axes).Exp.GetDebugMDX());
            // The original query defines M and P, so three WITH entries means the watch added
            // exactly one.
            Assert.Equal(3, watch.Withs.m_List.Count);
            Assert.Equal("Sales", watch.Cube);
            watch = Watch("2");
            // The literal 2 is also inside M, so a second watch joins the axis; its name gets the
            // suffix " (0)" to keep it apart from [Measures].[M].
            Assert.Equal("{[Measures].[M], [Measures].[M (0)]}", Assert.Single(watch.Axes).Exp.GetDebugMDX());
            Assert.Equal("MEMBER [Measures].[M (0)] AS 2", watch.Withs.m_List[3].GetDebugMDX());
        }

        [Fact]
        public void IncompatibleWatchesClearEarlierOnes()
        {
            Watch("2");
            // inside Filter: the iterated set goes on rows
            MDXSelectNode watch = Watch("[Measures].[Amount] > 100");
            Assert.Equal(2, watch.Axes.Count);
            Assert.Equal("{[Measures].[M]}", watch.Axes[0].Exp.GetDebugMDX());
            Assert.Equal("MEMBER [Measures].[M] AS [Measures].[Amount] > 100", watch.Withs.m_List[2].GetDebugMDX());
            Assert.Equal("[Product].[Category].Members", watch.Axes[1].Exp.GetDebugMDX());
            // another parent calculated member
            watch = Watch("[Measures].[Amount] + 1");
            // P's parent is [Product], not [Measures], so this watch replaces the measure watches
            // and the count returns to 3 WITH entries.
            Assert.Equal("{[Product].[P]}", Assert.Single(watch.Axes).Exp.GetDebugMDX());
            Assert.Equal(3, watch.Withs.m_List.Count);
        }
    }
}
