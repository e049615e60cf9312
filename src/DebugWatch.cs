/*
 * Collects watched MDX expressions and turns them into one query that evaluates each one as a
 * calculated member on columns. Update adds a watch or resets the state: an incompatible
 * expression clears everything first, an outer iterator becomes the row set, and a void-typed
 * expression becomes the row set instead of a watch. BuildMDX then writes the select's WITH
 * clause, one MEMBER definition per DebugWatchItem, the column set of their unique names, optional
 * rows, and the cube.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MDXParser;

namespace MDXStudio
{
    internal class DebugWatch
    {
        internal DebugWatch() { }
        /// <summary>
        /// Set placed on axis 1, taken from an expression's outer iterator or from a void-typed
        /// expression; when null the query has only the column axis.
        /// </summary>
        MDXNode m_Set;
        /// <summary>
        /// Writes WITH, the select's own definitions if given, each watch's MEMBER definition, then
        /// the watches' unique names in insertion order; for example, watches x and y under parent
        /// P give SELECT {P.[x],P.[y]} ON 0.
        /// </summary>
        internal string BuildMDX(MDXSelectNode select, string cube)
        {
            StringBuilder sb = new StringBuilder("WITH ");
            if (select != null)
            {
                sb.Append(select.Withs.GetDebugMDX());
            }
            foreach (DebugWatchItem dwi in this.m_Watches)
            {
                dwi.BuildMDX(sb);
            }
            sb.Append(" SELECT {");
            {
                bool first = true;
                foreach (DebugWatchItem dwi in this.m_Watches)
                {
                    if (!first) { sb.Append(","); }
                    sb.Append(dwi.UniqueName);
                    first = false;
                }
            }
            sb.Append("} ON 0 ");
            if (m_Set != null)
            {
                sb.AppendFormat(", {0} ON 1 ", m_Set.GetDebugMDX());
            }
            sb.AppendFormat(" FROM [{0}]", cube);
            return sb.ToString();
        }
        List<DebugWatchItem> m_Watches = new List<DebugWatchItem>();
        internal void Clear()
        {
            this.m_Set = null;
            this.m_Watches.Clear();
        }
        /// <summary>
        /// The parent-name loop checks every existing watch, so all watches held together share one
        /// parent calculated-member name.
        /// </summary>
        private bool Compatible(MDXExpNode e, string parentcmname)
        {
            // don't watch if it's from a different query's
            if (e.m_OuterIterator != null && e.m_OuterIterator != m_Set)
            {
                return false;
            }
            MDXDataType t = e.GetMDXType();
            if (t == MDXDataType.Void)
            {
                return false;
            }
            foreach (DebugWatchItem dwi in this.m_Watches)
            {
                if (dwi.m_ParentCMName != parentcmname)
                {
                    return false; // can't debug arrary and members in one pass
                }
            }
            return true;
        }
        /// <summary>
        /// Clears state when Compatible fails, so the new expression never mixes with watches from
        /// another iterator or parent name.
        /// </summary>
        internal void Update(MDXExpNode e, string parentcmname, string cmname, bool watchObject)
        {
            if (!this.Compatible(e, parentcmname))
            {
                this.Clear();
            }
            if (e.m_OuterIterator != null)
            {
                this.m_Set = e.m_OuterIterator;
            }
            // A void expression always fails Compatible, so by here the watches are already
            // cleared; it replaces the row set and adds no item.
            if (e.GetMDXType() == MDXDataType.Void)
            {
                this.m_Set = e;
                return;
            }
            // de-duplicate name
            int nameCount = 0;
            bool newName = false;
            string uniqueName = cmname;
            while (!newName)
            {
                newName = true;
                foreach (DebugWatchItem dwi in this.m_Watches)
                {
                    if (dwi.m_CMName.Equals(uniqueName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // clash => try again with a disambiguator
                        newName = false;
                        uniqueName = string.Format("{0} ({1})", cmname, nameCount);
                        nameCount++;
                        break;
                    }
                }
            }

            DebugWatchItem newitem = new DebugWatchItem();
            newitem.m_CMName = uniqueName;
            newitem.m_ParentCMName = parentcmname;
            newitem.m_Exp = e;
            newitem.m_watchObject = watchObject;
            m_Watches.Add(newitem);
        }
    }

    internal class DebugWatchItem
    {
        public DebugWatchItem() { }
        internal string m_CMName;
        internal MDXExpNode m_Exp;
        internal string m_ParentCMName;
        internal bool m_watchObject;
        /// <summary>
        /// Writes the MEMBER header first, so the default case returns leaving a header with no
        /// expression.
        /// </summary>
        internal void BuildMDX(StringBuilder sb)
        {
            sb.AppendFormat(" MEMBER {0} AS ", this.UniqueName);
            switch (m_Exp.GetMDXType())
            {
                default:
                    return;
                case MDXDataType.Unknown:
                case MDXDataType.Void:
                    {
                        // Unknown or void items cannot come from Update, which never stores void
                        // expressions as watches.
                        throw new Exception("Internal error: unexpected type");
                    }
                case MDXDataType.MDXNumber:
                case MDXDataType.MDXString:
                case MDXDataType.Boolean:
                    {
                        // With watchObject set, the name of the first item of the expression is
                        // shown instead of its value.
                        if (m_watchObject)
                        {
                            sb.AppendFormat("({0}).Item(0).Name", m_Exp.GetDebugMDX());
                        }
                        else
                        {
                            sb.Append(m_Exp.GetDebugMDX());
                        }
                    }
                    break;
                case MDXDataType.Tuple:
                    {
                        if (m_watchObject)
                        {
                            sb.AppendFormat("({0}).Name", m_Exp.GetDebugMDX());
                        }
                        else
                        {
                            sb.Append(m_Exp.GetDebugMDX());
                        }
                    }
                    break;
                case MDXDataType.Dimension:
                case MDXDataType.Hierarchy:
                case MDXDataType.Level:
                    {
                        sb.AppendFormat("{0}.Name", m_Exp.GetDebugMDX());
                    }
                    break;
                case MDXDataType.Missing:
                    {
                        sb.Append("'<missing>'");
                    }
                    break;
                case MDXDataType.Error:
                    {
                        // The expression's label is quoted so it evaluates as a string.
                        sb.AppendFormat("'{0}'", m_Exp.GetLabel());
                    }
                    break;
            }
        }
        internal string UniqueName
        {
            get
            {
                // Example: parent P and name x (0) give P.[x (0)].
                return string.Format("{0}.[{1}]", m_ParentCMName, this.m_CMName);
            }
        }
    }
}
