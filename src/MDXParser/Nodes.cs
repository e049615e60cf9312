/*
 * Syntax tree for a parsed MDX SELECT statement. Every node gives a display label, an MDX
 * rendering rebuilt from its parts, and its children in order; expression nodes also report a
 * guessed data type. Renderings recurse through the children, so the output is normalised (", "
 * between items, single spaces, no comments) rather than the original layout. Types come from a
 * static table of function names grouped by result type, from operator rules and, for names, from
 * the parser. MDXSelectNode is the root, holding the WITH definitions, axes, cube, WHERE
 * expression and parameters.
 */
using System.Collections;
using System.Collections.Generic;

namespace MDXParser
{
    public abstract class MDXNode
    {
        public abstract string GetLabel();
        public abstract string GetDebugMDX();
        public virtual List<MDXNode> GetChildren()
        {
            return new List<MDXNode>();
        }

        /// <summary>
        /// Renders each node and joins the results; an empty sequence gives "".
        /// </summary>
        internal static string Join(string separator, IEnumerable<MDXNode> nodes)
        {
            List<string> parts = new List<string>();
            foreach (MDXNode n in nodes)
            {
                parts.Add(n.GetDebugMDX());
            }
            return string.Join(separator, parts);
        }

        // [a]]b] -> a]b; unbracketed names are returned as they are
        internal static string Unbracket(string name)
        {
            // A name starting with "[" is assumed to end with "]": both are dropped and doubled
            // closers undone, so "[a]]b]" becomes "a]b"; "&[x]" and "a" come back unchanged.
            return name.StartsWith("[") ? name.Substring(1, name.Length - 2).Replace("]]", "]") : name;
        }

        internal static string Bracket(string name)
        {
            // Inverse of Unbracket: "a]b" becomes "[a]]b]".
            return "[" + name.Replace("]", "]]") + "]";
        }
    }

    public abstract class MDXExpNode : MDXNode
    {
        // the set iterated by the function whose iterated argument holds this node
        public MDXNode m_OuterIterator;
        public abstract MDXDataType GetMDXType();
    }

    // A number, string, NULL or @parameter, kept as written
    public class MDXConstNode : MDXExpNode
    {
        string m_Text;
        MDXDataType m_Type;
        public MDXConstNode(string text, MDXDataType type)
        {
            m_Text = text;
            m_Type = type;
        }
        public override string GetLabel() { return m_Text; }
        public override string GetDebugMDX() { return m_Text; }
        public override MDXDataType GetMDXType() { return m_Type; }
    }

    // [a].[b].&[c]: the parts as written
    public class MDXNameNode : MDXExpNode
    {
        /// <summary>
        /// Parts keep their brackets, so "[a].[b].&amp;[c]" holds "[a]", "[b]", "&amp;[c]", and
        /// rendering joins them with dots.
        /// </summary>
        internal List<string> m_Parts = new List<string>();
        /// <summary>
        /// The parser overwrites this once the whole name is read.
        /// </summary>
        internal MDXDataType m_Type = MDXDataType.Tuple;
        public override string GetLabel() { return GetDebugMDX(); }
        public override string GetDebugMDX() { return string.Join(".", m_Parts); }
        public override MDXDataType GetMDXType() { return m_Type; }
    }

    // {set} or (tuple); a one-item tuple is a parenthesised expression
    public class MDXListNode : MDXExpNode
    {
        char m_Open;
        List<MDXExpNode> m_Items;
        public MDXListNode(char open, List<MDXExpNode> items)
        {
            m_Open = open;
            m_Items = items;
        }
        public override string GetLabel() { return m_Open == '{' ? "{ }" : "( )"; }
        public override string GetDebugMDX()
        {
            return m_Open + Join(", ", m_Items) + (m_Open == '{' ? "}" : ")");
        }
        public override List<MDXNode> GetChildren() { return new List<MDXNode>(m_Items); }
        public override MDXDataType GetMDXType()
        {
            // A braced set reports Void, as range and set names do; "(1)" reports the inner type
            // MDXNumber and "(a, b)" reports Tuple.
            return m_Open == '{' ? MDXDataType.Void : m_Items.Count == 1 ? m_Items[0].GetMDXType() : MDXDataType.Tuple;
        }
    }

    // f(args), or x.f(args) / x.f with x as the first argument
    public class MDXFunctionNode : MDXExpNode
    {
        internal static readonly Dictionary<string, MDXDataType> s_Types = new Dictionary<string, MDXDataType>();
        static MDXFunctionNode()
        {
            MDXDataType[] types = { MDXDataType.Void, MDXDataType.MDXNumber, MDXDataType.MDXString, MDXDataType.Tuple,
                MDXDataType.Boolean, MDXDataType.Dimension, MDXDataType.Hierarchy, MDXDataType.Level };
            // Groups are split on '|'; each begins with a type letter and a space, then names
            // separated by single spaces.
            string table = "V MEMBERS ALLMEMBERS CHILDREN SIBLINGS FILTER GENERATE ORDER TOPCOUNT BOTTOMCOUNT TOPSUM BOTTOMSUM " +
                "TOPPERCENT BOTTOMPERCENT CROSSJOIN NONEMPTYCROSSJOIN NONEMPTY UNION EXCEPT INTERSECT HEAD TAIL SUBSET " +
                "DESCENDANTS ASCENDANTS ANCESTORS DISTINCT HIERARCHIZE EXISTS EXTRACT PERIODSTODATE YTD QTD MTD " +
                "LASTPERIODS STRTOSET ADDCALCULATEDMEMBERS UNORDER" +
                "|N SUM AVG COUNT MAX MIN AGGREGATE MEDIAN STDEV STDDEV VAR VARIANCE DISTINCTCOUNT RANK ORDINAL VALUE " +
                "STRTOVALUE LEN INSTR ABS INT " +
                "ROUND CURRENTORDINAL" +
                "|S NAME UNIQUENAME CAPTION MEMBERTOSTR SETTOSTR TUPLETOSTR PROPERTIES USERNAME FORMAT LEFT RIGHT MID " +
                "UCASE LCASE" +
                "|T CURRENTMEMBER CURRENT PARENT PREVMEMBER NEXTMEMBER FIRSTCHILD LASTCHILD FIRSTSIBLING LASTSIBLING LAG " +
                "LEAD ITEM ANCESTOR COUSIN PARALLELPERIOD OPENINGPERIOD CLOSINGPERIOD STRTOMEMBER STRTOTUPLE DEFAULTMEMBER " +
                "DATAMEMBER ROOT" +
                "|B ISEMPTY ISLEAF ISANCESTOR ISSIBLING ISGENERATION|D DIMENSION DIMENSIONS|H HIERARCHY|L LEVEL LEVELS";
            foreach (string group in table.Split('|'))
            {
                // Substring(2) drops the letter and its space; the letter's index in "VNSTBDHL"
                // picks the type, so "|H HIERARCHY" maps HIERARCHY to types[6], Hierarchy. A name
                // in a later group would overwrite an earlier entry.
                foreach (string name in group.Substring(2).Split(' '))
                {
                    s_Types[name] = types["VNSTBDHL".IndexOf(group[0])];
                }
            }
        }

        string m_Name;
        /// <summary>
        /// Dotted means the first argument is the object the function was called on, as in x.f.
        /// </summary>
        bool m_Dotted;
        /// <summary>
        /// Only meaningful when dotted: whether the call was written with parentheses.
        /// </summary>
        bool m_Parens;
        List<MDXExpNode> m_Args;
        public MDXFunctionNode(string name, bool dotted, bool parens, List<MDXExpNode> args)
        {
            m_Name = name;
            m_Dotted = dotted;
            m_Parens = parens;
            m_Args = args;
        }
        public override string GetLabel() { return m_Dotted ? "." + m_Name : m_Name; }
        public override string GetDebugMDX()
        {
            if (!m_Dotted)
            {
                return m_Name + "(" + Join(", ", m_Args) + ")";
            }
            // Args [x, 2] named "Lag" with parentheses render "x.Lag(2)"; "Parent" without
            // parentheses renders "x.Parent", using only the object.
            string s = m_Args[0].GetDebugMDX() + "." + m_Name;
            return m_Parens ? s + "(" + Join(", ", m_Args.GetRange(1, m_Args.Count - 1)) + ")" : s;
        }
        public override List<MDXNode> GetChildren() { return new List<MDXNode>(m_Args); }
        public override MDXDataType GetMDXType()
        {
            MDXDataType t;
            string name = m_Name.ToUpperInvariant();
            // The type of IIF comes from its THEN branch, falling back to the ELSE branch when
            // that is Unknown.
            if (name == "IIF" && m_Args.Count == 3)
            {
                t = m_Args[1].GetMDXType();
                return t != MDXDataType.Unknown ? t : m_Args[2].GetMDXType();
            }
            // Lookup uses the upper-cased name, so "Sum" and "SUM" both give MDXNumber; names not
            // in the table are Unknown.
            return s_Types.TryGetValue(name, out t) ? t : MDXDataType.Unknown;
        }
    }

    // Unary (NOT, -, +) or binary operator
    public class MDXOperatorNode : MDXExpNode
    {
        string m_Op;
        MDXExpNode[] m_Args;
        public MDXOperatorNode(string op, params MDXExpNode[] args)
        {
            // Upper-casing lets the checks below compare against "NOT" and the other fixed
            // spellings.
            m_Op = op.ToUpperInvariant();
            m_Args = args;
        }
        public override string GetLabel() { return m_Op; }
        public override string GetDebugMDX()
        {
            if (m_Args.Length == 2)
            {
                return m_Args[0].GetDebugMDX() + " " + m_Op + " " + m_Args[1].GetDebugMDX();
            }
            // One argument: a unary NOT, minus or plus.
            string s = m_Args[0].GetDebugMDX();
            // a space keeps "- -x" from becoming a comment
            return m_Op + (m_Op == "NOT" || s.StartsWith("-") ? " " : "") + s;
        }
        public override List<MDXNode> GetChildren() { return new List<MDXNode>(m_Args); }
        public override MDXDataType GetMDXType()
        {
            // Only the single-character ops "+", "-", "*" and "/" pass this substring test; "<>"
            // or "OR" do not.
            if ("+-*/".Contains(m_Op))
            {
                foreach (MDXExpNode a in m_Args)
                {
                    MDXDataType t = a.GetMDXType();
                    // Arguments are checked in order and the first match wins: {a} + {b} gives
                    // Void, and 1 + "x" gives MDXString, while "x" - 1 gives MDXNumber.
                    if (t == MDXDataType.Void || (t == MDXDataType.MDXString && m_Op == "+"))
                    {
                        return t;
                    }
                }
                return MDXDataType.MDXNumber;
            }
            // ":" builds a range and is typed as a set; comparisons, AND, OR, XOR, IS and NOT are
            // Boolean.
            return m_Op == ":" ? MDXDataType.Void : MDXDataType.Boolean;
        }
    }

    // CASE [value] WHEN .. THEN .. [ELSE ..] END; m_Parts holds WHEN, THEN pairs
    public class MDXCaseNode : MDXExpNode
    {
        internal MDXExpNode m_Value;
        /// <summary>
        /// Even indexes hold WHEN expressions, odd ones the matching THEN; the parser always adds
        /// at least one pair.
        /// </summary>
        internal List<MDXExpNode> m_Parts = new List<MDXExpNode>();
        internal MDXExpNode m_Else;
        public override string GetLabel() { return "CASE"; }
        public override string GetDebugMDX()
        {
            string s = "CASE" + (m_Value == null ? "" : " " + m_Value.GetDebugMDX());
            for (int i = 0; i < m_Parts.Count; i += 2)
            {
                s += " WHEN " + m_Parts[i].GetDebugMDX() + " THEN " + m_Parts[i + 1].GetDebugMDX();
            }
            return s + (m_Else == null ? "" : " ELSE " + m_Else.GetDebugMDX()) + " END";
        }
        public override List<MDXNode> GetChildren()
        {
            List<MDXNode> c = new List<MDXNode>();
            if (m_Value != null)
            {
                c.Add(m_Value);
            }
            c.AddRange(m_Parts);
            if (m_Else != null)
            {
                c.Add(m_Else);
            }
            return c;
        }
        /// <summary>
        /// The type of the first THEN branch stands for the whole CASE.
        /// </summary>
        public override MDXDataType GetMDXType() { return m_Parts[1].GetMDXType(); }
    }

    // A labelled clause: FROM, WHERE, a calculated member property
    public class MDXClauseNode : MDXNode
    {
        string m_Label;
        string m_Prefix;
        MDXNode m_Child;
        public MDXClauseNode(string label, string prefix, MDXNode child)
        {
            m_Label = label;
            m_Prefix = prefix;
            m_Child = child;
        }
        public override string GetLabel() { return m_Label; }
        /// <summary>
        /// The prefix carries the keyword and separator, such as "WHERE " or "FORMAT_STRING = ", so
        /// a null child renders as the prefix alone.
        /// </summary>
        public override string GetDebugMDX() { return m_Prefix + (m_Child == null ? "" : m_Child.GetDebugMDX()); }
        public override List<MDXNode> GetChildren()
        {
            return m_Child == null ? base.GetChildren() : new List<MDXNode> { m_Child };
        }
    }

    public class MDXAxisNode : MDXNode
    {
        internal static readonly string[] s_Names = { "COLUMNS", "ROWS", "PAGES", "SECTIONS", "CHAPTERS" };
        public bool NonEmpty;
        public MDXExpNode Exp;
        public int Number;
        /// <summary>
        /// Axis numbers 0 to 4 have names; higher ones render as AXIS(n), e.g. 5 gives "AXIS(5)".
        /// </summary>
        string Name { get { return Number < s_Names.Length ? s_Names[Number] : "AXIS(" + Number + ")"; } }
        /// <summary>
        /// Label example: "Axis 1 (ROWS) NON EMPTY".
        /// </summary>
        public override string GetLabel() { return "Axis " + Number + " (" + Name + ")" + (NonEmpty ? " NON EMPTY" : ""); }
        public override string GetDebugMDX() { return (NonEmpty ? "NON EMPTY " : "") + Exp.GetDebugMDX() + " ON " + Name; }
        public override List<MDXNode> GetChildren() { return new List<MDXNode> { Exp }; }
    }

    public class MDXWithListNode : MDXNode, IEnumerable<MDXWithNode>
    {
        internal List<MDXWithNode> m_List = new List<MDXWithNode>();
        public override string GetLabel() { return "WITH"; }
        public override string GetDebugMDX() { return Join(" ", m_List); }
        public override List<MDXNode> GetChildren() { return new List<MDXNode>(m_List); }
        /// <summary>
        /// Enumerates the definitions in the order they were written.
        /// </summary>
        public IEnumerator<MDXWithNode> GetEnumerator() { return m_List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_List.GetEnumerator(); }
    }

    // A WITH definition: its expression, then any properties, are its children
    public abstract class MDXWithNode : MDXNode
    {
        internal MDXNameNode m_Name;
        internal MDXExpNode m_Exp;
        internal List<MDXClauseNode> m_Props = new List<MDXClauseNode>();
        protected abstract string Keyword { get; }
        public override string GetLabel() { return Keyword + " " + m_Name.GetDebugMDX(); }
        public override string GetDebugMDX() { return Define(m_Name.GetDebugMDX()); }
        // The definition with the name under the cube, for CREATE
        public string GetMDXWithCube(string cube) { return Define(Bracket(cube) + "." + m_Name.GetDebugMDX()); }
        string Define(string name)
        {
            // Properties follow the expression, each after ", " and rendered as "name =
            // expression".
            string s = Keyword + " " + name + " AS " + m_Exp.GetDebugMDX();
            foreach (MDXClauseNode p in m_Props)
            {
                s += ", " + p.GetDebugMDX();
            }
            return s;
        }
        public override List<MDXNode> GetChildren()
        {
            List<MDXNode> c = new List<MDXNode> { m_Exp };
            c.AddRange(m_Props);
            return c;
        }
    }

    public class MDXWithMemberNode : MDXWithNode
    {
        protected override string Keyword { get { return "MEMBER"; } }
        /// <summary>
        /// The last name part without brackets: [Measures].[Profit] gives "Profit".
        /// </summary>
        public string GetJustName() { return Unbracket(m_Name.m_Parts[m_Name.m_Parts.Count - 1]); }
        /// <summary>
        /// All parts but the last, joined by dots; a one-part name gives "".
        /// </summary>
        public string GetParent() { return string.Join(".", m_Name.m_Parts.GetRange(0, m_Name.m_Parts.Count - 1)); }
    }

    public class MDXWithSetNode : MDXWithNode
    {
        protected override string Keyword { get { return "SET"; } }
    }

    public class MDXSelectNode : MDXNode
    {
        public MDXWithListNode Withs = new MDXWithListNode();
        /// <summary>
        /// The parser assigns its own list here, so parameters found anywhere in the statement end
        /// up in it.
        /// </summary>
        public List<MDXParameter> Params = new List<MDXParameter>();
        public MDXExpNode Where;
        public List<MDXAxisNode> Axes = new List<MDXAxisNode>();
        public string Cube;
        /// <summary>
        /// Cube is stored unbracketed and bracketed again when rendered.
        /// </summary>
        string From { get { return "FROM " + Bracket(Cube); } }
        public override string GetLabel() { return "SELECT"; }
        public override string GetDebugMDX()
        {
            // WITH is only written when there are definitions; axes are followed by a space only
            // when there are any.
            string s = (Withs.m_List.Count > 0 ? "WITH " + Withs.GetDebugMDX() + " " : "") + "SELECT ";
            s += Join(", ", Axes) + (Axes.Count > 0 ? " " : "") + From;
            return Where == null ? s : s + " WHERE " + Where.GetDebugMDX();
        }
        public override List<MDXNode> GetChildren()
        {
            List<MDXNode> c = new List<MDXNode>();
            if (Withs.m_List.Count > 0)
            {
                c.Add(Withs);
            }
            c.AddRange(Axes);
            // FROM and WHERE children are new clause nodes on every call, so their identity
            // differs between calls.
            c.Add(new MDXClauseNode(From, From, null));
            if (Where != null)
            {
                c.Add(new MDXClauseNode("WHERE", "WHERE ", Where));
            }
            return c;
        }
    }
}
