/*
 * Parses one MDX SELECT statement into an MDXSelectNode tree by recursive descent over the lexer's
 * tokens, with comments left out. Parse builds the token lists and calls ParseSelect, which reads
 * the WITH definitions, axes, FROM and WHERE; expressions descend through precedence levels to
 * unary operators, member access and primaries. Along the way the parser records @parameters and
 * WITH set names, recolours keywords and function names, and tags arguments of iterating functions
 * with their set. With a Source given, token colours are pushed to it whether parsing succeeds or
 * throws, and an error underlines the token where it was found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MDXParser
{
    // Recursive descent parser of an MDX SELECT statement
    public class Parser
    {
        /// <summary>
        /// Reserved words: they cannot start a name, name a cube or be called as functions.
        /// </summary>
        static readonly HashSet<string> s_Keywords = new HashSet<string>(
            "WITH MEMBER SET AS SELECT NON EMPTY ON FROM WHERE AND OR XOR NOT IS CASE WHEN THEN ELSE END NULL".Split(' '));
        // functions whose non-first arguments are evaluated over their first argument
        static readonly HashSet<string> s_Iterators = new HashSet<string>(
            "FILTER GENERATE SUM AVG COUNT ORDER TOPCOUNT BOTTOMCOUNT TOPSUM BOTTOMSUM TOPPERCENT BOTTOMPERCENT MAX MIN AGGREGATE MEDIAN STDEV STDDEV VAR VARIANCE".Split(' '));
        // binary operators by precedence, lowest first; level 2 is NOT
        static readonly string[][] s_Levels = { new[] { "OR", "XOR" }, new[] { "AND" }, null,
            new[] { "=", "<>", "<", ">", "<=", ">=", "IS" }, new[] { "+", "-" }, new[] { "*", "/" } };

        string m_Text;
        Source m_Source;
        List<Token> m_All;
        /// <summary>
        /// m_All keeps comments so they can be coloured; m_Tokens is what the grammar reads.
        /// </summary>
        List<Token> m_Tokens = new List<Token>();
        int m_Index;
        List<MDXParameter> m_Params = new List<MDXParameter>();
        /// <summary>
        /// Holds names as written, brackets included, so "[S]" and "S" are different entries.
        /// </summary>
        HashSet<string> m_SetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Parser(string text, Source source)
        {
            m_Text = text;
            m_Source = source;
        }

        public MDXNode Parse()
        {
            m_All = Lexer.Split(m_Text);
            m_Tokens = m_All.FindAll(t => t.Kind != 'c');
            try
            {
                MDXSelectNode select = ParseSelect();
                // An optional semicolon, after which only the end token may follow.
                Accept(";");
                if (Peek.Kind != 'e')
                {
                    throw Fail("end of statement");
                }
                return select;
            }
            finally
            {
                // In a finally block so the colours, including keyword recolouring done so far,
                // reach the source even when parsing throws.
                if (m_Source != null)
                {
                    foreach (Token t in m_All)
                    {
                        // The end token has empty text and is skipped.
                        if (t.Text.Length > 0)
                        {
                            m_Source.SetColor(t.Pos, t.Text.Length, t.Color);
                        }
                    }
                }
            }
        }

        Token Peek { get { return m_Tokens[m_Index]; } }

        Token PeekAt(int k)
        {
            // Lookahead past the end is clamped to the last token, the 'e' token.
            return m_Tokens[Math.Min(m_Index + k, m_Tokens.Count - 1)];
        }

        Token Next()
        {
            Token t = Peek;
            // Next never moves past the end token, so repeated calls at the end keep returning it.
            if (t.Kind != 'e')
            {
                m_Index++;
            }
            return t;
        }

        static bool IsOp(Token t, string s)
        {
            // Keywords are identifier tokens compared ignoring case, so "and" matches "AND"; a
            // bracketed "[AND]" is a 'b' token and never matches.
            return (t.Kind == 'o' || t.Kind == 'i') && string.Equals(t.Text, s, StringComparison.OrdinalIgnoreCase);
        }

        bool Is(string s)
        {
            return IsOp(Peek, s);
        }

        // Consumes the keyword or operator if it comes next
        bool Accept(string s)
        {
            if (!Is(s))
            {
                return false;
            }
            Token t = Next();
            if (t.Kind == 'i')
            {
                // Keyword identifiers are shown blue.
                t.Color = Color.Blue;
            }
            return true;
        }

        void Expect(string s)
        {
            if (!Accept(s))
            {
                throw Fail("'" + s + "'");
            }
        }

        // Marks the next token (or the last one at the end) and makes the error
        MDXParserException Fail(string expected)
        {
            Token t = Peek;
            // At the end of text the last real token is marked; the m_Index check covers text with
            // no tokens.
            Token mark = t.Kind == 'e' && m_Index > 0 ? m_Tokens[m_Index - 1] : t;
            if (m_Source != null)
            {
                // The underline is shifted by the source's start position when it has one.
                m_Source.DrawWigglyLine(mark.Pos + (m_Source.StartLocation == null ? 0 : m_Source.StartLocation.Position), Math.Max(1, mark.Text.Length));
            }
            int line = m_Text.Substring(0, t.Pos).Split('\n').Length;
            // Columns start at 1: a token at position 0 gets 0 - (-1) = 1, and on the first line
            // LastIndexOf returns -1, so position 2 gives column 3.
            int column = t.Pos - (t.Pos == 0 ? -1 : m_Text.LastIndexOf('\n', t.Pos - 1));
            string found = t.Kind == 'e' ? "end of text" : "'" + t.Text + "'";
            return new MDXParserException(string.Format("Expected {0} but found {1} at line {2}, column {3}", expected, found, line, column), t.Pos);
        }

        MDXSelectNode ParseSelect()
        {
            MDXSelectNode select = new MDXSelectNode();
            // Sharing the list lets parameters found later, even in WHERE, appear on the result.
            select.Params = m_Params;
            if (Accept("WITH"))
            {
                do
                {
                    bool member = Accept("MEMBER");
                    if (!member && !Accept("SET"))
                    {
                        throw Fail("MEMBER or SET");
                    }
                    MDXWithNode w = member ? (MDXWithNode)new MDXWithMemberNode() : new MDXWithSetNode();
                    w.m_Name = ParseName("a name");
                    if (!member)
                    {
                        // The set name is recorded before its expression is parsed, so any later
                        // use of it is typed as a set.
                        m_SetNames.Add(w.m_Name.GetDebugMDX());
                    }
                    Expect("AS");
                    w.m_Exp = ParseExp();
                    // Only members take properties, each written as ", name = expression".
                    while (member && Accept(","))
                    {
                        Token p = Peek;
                        if (p.Kind != 'i' && p.Kind != 'b')
                        {
                            throw Fail("a property name");
                        }
                        Next();
                        Expect("=");
                        w.m_Props.Add(new MDXClauseNode(p.Text, p.Text + " = ", ParseExp()));
                    }
                    select.Withs.m_List.Add(w);
                }
                while (Is("MEMBER") || Is("SET"));
            }
            Expect("SELECT");
            // "SELECT FROM" with no axes is allowed; an axis not followed by a comma ends the list
            // and FROM must come next.
            while (!Is("FROM"))
            {
                MDXAxisNode axis = new MDXAxisNode();
                if (Accept("NON"))
                {
                    Expect("EMPTY");
                    axis.NonEmpty = true;
                }
                axis.Exp = ParseExp();
                Expect("ON");
                axis.Number = ParseAxisNumber();
                select.Axes.Add(axis);
                if (!Accept(","))
                {
                    break;
                }
            }
            Expect("FROM");
            Token cube = Peek;
            // The cube is a single bracketed name or a non-keyword identifier.
            if (cube.Kind != 'b' && (cube.Kind != 'i' || s_Keywords.Contains(cube.Upper)))
            {
                throw Fail("a cube name");
            }
            Next();
            select.Cube = MDXNode.Unbracket(cube.Text);
            if (Accept("WHERE"))
            {
                select.Where = ParseExp();
            }
            return select;
        }

        int ParseAxisNumber()
        {
            Token t = Peek;
            int n;
            // Only whole integers qualify; "1.5" fails TryParse and falls through to the checks
            // below.
            if (t.Kind == 'n' && int.TryParse(t.Text, out n))
            {
                Next();
                return n;
            }
            n = Array.IndexOf(MDXAxisNode.s_Names, t.Upper);
            if (t.Kind == 'i' && n >= 0)
            {
                // COLUMNS is 0 through CHAPTERS 4, the positions in the axis name table.
                Next().Color = Color.Blue;
                return n;
            }
            if (Accept("AXIS"))
            {
                Expect("(");
                // Recursion lets AXIS(ROWS) mean 1 as well as AXIS(1).
                n = ParseAxisNumber();
                Expect(")");
                return n;
            }
            throw Fail("COLUMNS, ROWS, PAGES, AXIS(n) or an axis number");
        }

        MDXExpNode ParseExp()
        {
            return ParseLevel(0);
        }

        MDXExpNode ParseLevel(int level)
        {
            if (level == 2)
            {
                // NOT binds looser than comparisons but tighter than AND, so "NOT a = b" is NOT (a
                // = b); it may repeat, as in NOT NOT x.
                return Accept("NOT") ? new MDXOperatorNode("NOT", ParseLevel(2)) : ParseLevel(3);
            }
            if (level == s_Levels.Length)
            {
                return ParseUnary();
            }
            MDXExpNode left = ParseLevel(level + 1);
            string op;
            // Array.Find with Is picks the operator of this level that comes next; the loop builds
            // left to right, so "a - b - c" is (a - b) - c.
            while ((op = Array.Find(s_Levels[level], Is)) != null)
            {
                Accept(op);
                left = new MDXOperatorNode(op, left, ParseLevel(level + 1));
            }
            return left;
        }

        MDXExpNode ParseUnary()
        {
            if (Is("-") || Is("+"))
            {
                // A sign applies to everything parsed after it at this level, so "-a:b" becomes
                // -(a:b).
                return new MDXOperatorNode(Next().Text, ParseUnary());
            }
            MDXExpNode left = ParsePostfix();
            // A range binds tighter than every binary operator and takes one colon between two
            // postfix expressions.
            return Accept(":") ? new MDXOperatorNode(":", left, ParsePostfix()) : left;
        }

        // A primary then any .Property or .Method(args)
        MDXExpNode ParsePostfix()
        {
            MDXExpNode e = ParsePrimary();
            while (Accept("."))
            {
                Token t = Peek;
                if (t.Kind != 'i')
                {
                    throw Fail("a property or method name");
                }
                Next().Color = Color.DarkMagenta;
                List<MDXExpNode> args = new List<MDXExpNode>();
                args.Add(e);
                // Without parentheses the name is a property such as .Members or .Parent, and the
                // object is the only argument.
                bool parens = Accept("(");
                if (parens)
                {
                    args.AddRange(ParseList(")"));
                }
                e = new MDXFunctionNode(t.Text, true, parens, args);
            }
            return e;
        }

        MDXExpNode ParsePrimary()
        {
            Token t = Peek;
            if (t.Kind == 'n' || t.Kind == 's')
            {
                Next();
                return new MDXConstNode(t.Text, t.Kind == 'n' ? MDXDataType.MDXNumber : MDXDataType.MDXString);
            }
            if (t.Kind == 'p')
            {
                Next();
                // Stored without "@" and deduplicated ignoring case, so the first spelling seen is
                // kept.
                string name = t.Text.Substring(1);
                if (!m_Params.Exists(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    m_Params.Add(new MDXParameter { Name = name });
                }
                return new MDXConstNode(t.Text, MDXDataType.Unknown);
            }
            if (Accept("{"))
            {
                return new MDXListNode('{', ParseList("}"));
            }
            if (Accept("("))
            {
                return new MDXListNode('(', ParseList(")"));
            }
            if (Accept("NULL"))
            {
                return new MDXConstNode("NULL", MDXDataType.Unknown);
            }
            if (Accept("CASE"))
            {
                return ParseCase();
            }
            // A call is a non-keyword identifier directly followed by "(".
            if (t.Kind == 'i' && IsOp(PeekAt(1), "(") && !s_Keywords.Contains(t.Upper))
            {
                Next().Color = Color.DarkMagenta;
                Next();
                List<MDXExpNode> args = ParseList(")");
                MDXFunctionNode f = new MDXFunctionNode(t.Text, false, true, args);
                // In Filter(S, cond) every expression node in cond gets S as its iterator; dotted
                // calls built in ParsePostfix are never tagged.
                if (s_Iterators.Contains(t.Upper))
                {
                    for (int i = 1; i < args.Count; i++)
                    {
                        SetIterator(args[i], args[0]);
                    }
                }
                return f;
            }
            return ParseName("an expression");
        }

        // Innermost iterator wins: nodes already marked keep theirs
        static void SetIterator(MDXNode node, MDXNode set)
        {
            MDXExpNode e = node as MDXExpNode;
            if (e != null && e.m_OuterIterator == null)
            {
                e.m_OuterIterator = set;
            }
            foreach (MDXNode child in node.GetChildren())
            {
                SetIterator(child, set);
            }
        }

        // Expressions up to the closer, separated by commas
        List<MDXExpNode> ParseList(string close)
        {
            List<MDXExpNode> list = new List<MDXExpNode>();
            // An immediate closer gives an empty list, so "{}" is an empty set and f() a call with
            // no arguments.
            if (Accept(close))
            {
                return list;
            }
            do
            {
                list.Add(ParseExp());
            }
            while (Accept(","));
            if (!Accept(close))
            {
                throw Fail("',' or '" + close + "'");
            }
            return list;
        }

        MDXExpNode ParseCase()
        {
            MDXCaseNode c = new MDXCaseNode();
            // Without a value right after CASE this is the searched form, where each WHEN is a
            // condition.
            if (!Is("WHEN"))
            {
                c.m_Value = ParseExp();
            }
            do
            {
                Expect("WHEN");
                c.m_Parts.Add(ParseExp());
                Expect("THEN");
                c.m_Parts.Add(ParseExp());
            }
            while (Is("WHEN"));
            if (Accept("ELSE"))
            {
                c.m_Else = ParseExp();
            }
            Expect("END");
            return c;
        }

        // [a].[b].&[c] or a.b: a dotted identifier that is no known function stays part of the name
        MDXNameNode ParseName(string expected)
        {
            Token t = Peek;
            if (t.Kind != 'b' && t.Kind != 'a' && (t.Kind != 'i' || s_Keywords.Contains(t.Upper)))
            {
                throw Fail(expected);
            }
            MDXNameNode n = new MDXNameNode();
            n.m_Parts.Add(Next().Text);
            while (true)
            {
                Token a = Peek, b = PeekAt(1);
                if (a.Kind == 'a')
                {
                    // A key directly after a part, with no dot, joins that part: "[b]&[c]" stays
                    // one part.
                    n.m_Parts[n.m_Parts.Count - 1] += Next().Text;
                }
                else if (IsOp(a, ".") && (b.Kind == 'b' || b.Kind == 'a' ||
                    (b.Kind == 'i' && !MDXFunctionNode.s_Types.ContainsKey(b.Upper) && !IsOp(PeekAt(2), "("))))
                {
                    Next();
                    n.m_Parts.Add(Next().Text);
                }
                else
                {
                    break;
                }
            }
            string text = n.GetDebugMDX();
            // A WITH set name is typed as a set, a lone "Measures" or "[Measures]" as a dimension,
            // anything else as a tuple.
            n.m_Type = m_SetNames.Contains(text) ? MDXDataType.Void : n.m_Parts.Count == 1 && text.Trim('[', ']').Equals("Measures", StringComparison.OrdinalIgnoreCase) ? MDXDataType.Dimension : MDXDataType.Tuple;
            return n;
        }
    }
}
