/*
 * Checks the MDX parser: its query text round-trips through GetDebugMDX, node types are inferred,
 * iterator arguments are linked to the set they walk, parameters are collected, and syntax errors
 * are reported and marked. RecordingSource receives the parser's colouring and error marks,
 * logging each SetColor call as "pos,len,colour name" and each wiggly line as a {pos, len} pair.
 * Tests then assert on these lists alongside the returned tree or the thrown MDXParserException.
 */
using System.Collections.Generic;
using System.Drawing;
using MDXParser;
using Xunit;

namespace MDXStudio.Tests
{
    // Records what the parser draws on the text
    class RecordingSource : Source
    {
        public List<string> Colors = new List<string>();
        public List<int[]> Wiggles = new List<int[]>();
        /// <summary>
        /// Returning the same instance means anything the parser draws through a clone ends up in
        /// these same lists.
        /// </summary>
        public override Source Clone() { return this; }
        public override void DrawWigglyLine(int pos, int len) { Wiggles.Add(new[] { pos, len }); }
        public override void SetColor(int pos, int len, Color color) { Colors.Add(pos + "," + len + "," + color.Name); }
    }

    public class ParserTests
    {
        internal const string Query = "WITH MEMBER [Measures].[M] AS Sum(Filter([Product].[Category].Members, [Measures].[Amount] > 100), [Measures].[Amount]) * 2 " +
            "SELECT {[Measures].[M], [Measures].[Amount]} ON 0, NON EMPTY [Product].[Category].Members ON 1 FROM [Sales] WHERE ([Date].[Year].&[2024]) -- comment";

        [Fact]
        public void ParsesQuery()
        {
            RecordingSource source = new RecordingSource();
            MDXSelectNode select = (MDXSelectNode)new Parser(Query, source).Parse();
            string expression = "Sum(Filter([Product].[Category].Members, [Measures].[Amount] > 100), [Measures].[Amount]) * 2";
            string text = "WITH MEMBER [Measures].[M] AS " + expression + " SELECT {[Measures].[M], [Measures].[Amount]} ON COLUMNS, " +
                "NON EMPTY [Product].[Category].Members ON ROWS FROM [Sales] WHERE ([Date].[Year].&[2024])";
            // GetDebugMDX writes axis 0 as COLUMNS and axis 1 as ROWS and drops the comment.
            // Parsing that text again gives the same text, so the output is a fixed point.
            Assert.Equal(text, select.GetDebugMDX());
            Assert.Equal(text, new Parser(text, null).Parse().GetDebugMDX());
            Assert.Equal("Sales", select.Cube);
            Assert.Equal("([Date].[Year].&[2024])", select.Where.GetDebugMDX());
            Assert.Equal(MDXDataType.Tuple, select.Where.GetMDXType());
            MDXWithMemberNode member = (MDXWithMemberNode)Assert.Single(select.Withs);
            // With a cube name given, the member is written with the cube as its first part.
            Assert.Equal("MEMBER [Sales].[Measures].[M] AS " + expression, member.GetMDXWithCube("Sales"));
            Assert.Equal("M", member.GetJustName());
            Assert.Equal("[Measures]", member.GetParent());
            Assert.True(select.Axes[1].NonEmpty);
            Assert.Equal(1, select.Axes[1].Number);
            Assert.Empty(select.Params);

            Assert.Contains("0,4,Blue", source.Colors);
            Assert.Contains(Query.IndexOf("--") + ",10,Green", source.Colors);
            // Position 30 is just past "WITH MEMBER [Measures].[M] AS ", where Sum starts: 3
            // characters coloured DarkMagenta. "-- comment" is 10 characters long, and WITH is 4
            // characters at position 0.
            Assert.Contains("30,3,DarkMagenta", source.Colors);

            MDXExpNode times = (MDXExpNode)member.GetChildren()[0];
            MDXExpNode sum = (MDXExpNode)times.GetChildren()[0];
            MDXExpNode filter = (MDXExpNode)sum.GetChildren()[0];
            MDXExpNode compare = (MDXExpNode)filter.GetChildren()[1];
            Assert.Equal("[Measures].[Amount] > 100", compare.GetDebugMDX());
            // Inside an iterator's per-item argument, m_OuterIterator is the node for the set
            // being walked. Filter's condition links to Filter's set. Sum's second argument links
            // to the Filter node, because that is Sum's set. Filter itself sits inside no per-item
            // argument, so it has no link.
            Assert.Same(filter.GetChildren()[0], compare.m_OuterIterator);
            Assert.Same(filter, ((MDXExpNode)sum.GetChildren()[1]).m_OuterIterator);
            Assert.Null(filter.m_OuterIterator);
            Assert.Equal(MDXDataType.Void, select.Axes[0].Exp.GetMDXType());
            Assert.Equal(MDXDataType.MDXNumber, times.GetMDXType());
            Assert.Equal(MDXDataType.Tuple, ((MDXExpNode)compare.GetChildren()[0]).GetMDXType());
            Assert.Equal(MDXDataType.Boolean, compare.GetMDXType());

            // an iterator inside another's iterated argument keeps its own set
            MDXExpNode generate = ((MDXSelectNode)new Parser("SELECT Generate([Date].[Year].Members, Filter([Product].[Category].Members, [Measures].[Amount] > 1)) ON 0 FROM [Sales]", null).Parse()).Axes[0].Exp;
            filter = (MDXExpNode)generate.GetChildren()[1];
            Assert.Same(generate.GetChildren()[0], filter.m_OuterIterator);
            // Filter links to Generate's set, but the condition inside Filter links to Filter's
            // own set, not the outer one.
            Assert.Same(filter.GetChildren()[0], ((MDXExpNode)filter.GetChildren()[1]).m_OuterIterator);
        }

        [Fact]
        public void CollectsParametersOnce()
        {
            MDXSelectNode select = (MDXSelectNode)new Parser("SELECT {StrToMember(@P), StrToMember(@p)} ON 0 FROM [Sales] WHERE StrToMember(@Q)", null).Parse();
            // @P and @p give one parameter, so names match without regard to case. The list keeps
            // the order of first appearance and the spelling first seen, without the @.
            Assert.Equal(new[] { "P", "Q" }, select.Params.ConvertAll(p => p.Name));
        }

        [Fact]
        public void SyntaxErrorsMarkTheToken()
        {
            string[] queries = { "SELECT {[Measures].[Amount] ON 0 FROM [Sales]",
                "SELECT Filter([Product].[Category].Members,\n [Measures].[Amount] > 100 ON 0 FROM [Sales]" };
            string[] messages = { "Expected ',' or '}' but found 'ON' at line 1, column 29",
                "Expected ',' or ')' but found 'ON' at line 2, column 28" };
            for (int i = 0; i < queries.Length; i++)
            {
                RecordingSource source = new RecordingSource();
                // StartLocation shifts only the wiggly line, by 5 × i, while e.Position stays
                // relative to the query text: for i = 1 the wiggle starts at on + 5.
                source.StartLocation = new Locator(5 * i);
                MDXParserException e = Assert.Throws<MDXParserException>(() => new Parser(queries[i], source).Parse());
                int on = queries[i].IndexOf(" ON ") + 1;
                Assert.Equal(messages[i], e.Message);
                Assert.Equal(on, e.Position);
                int[] wiggle = Assert.Single(source.Wiggles);
                Assert.Equal(new[] { on + 5 * i, 2 }, wiggle);
                // Colours applied before the error are still recorded.
                Assert.NotEmpty(source.Colors);
            }
        }
    }
}
