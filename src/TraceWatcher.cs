/*
 * Builds an event tree for each watched query from Analysis Services trace callbacks and draws it
 * in a tree grid when the query ends. A cursor, m_CurrentEvent, marks the open node: begin
 * handlers add a child under it and move down, and end handlers climb m_Parent links to the
 * matching node, store the end event's duration and move one level above it. Partition and
 * aggregation reads gather in a pending SE query node that is attached when its verbose subcube
 * end arrives. Drawing goes through Invoke on the grid, so the grid must be assigned before any
 * tracked query ends.
 */
using System;
using System.Collections.Generic;
using Microsoft.AnalysisServices;
using AdvancedDataGridView;
using System.Windows.Forms;

namespace MDXStudio
{
    class TraceWatcher
    {
        /// <summary>
        /// One description is consumed per query begin in arrival order, so they must be queued in
        /// the order the queries run; a query begin with none queued is not tracked.
        /// </summary>
        Queue<String> m_QueryDescriptions = new Queue<string>();
        List<TWEvent> m_Events = new List<TWEvent>();
        TWQuery m_CurrentQuery = null;
        /// <summary>
        /// Pending node that partition reads collect under until a verbose subcube end attaches it
        /// to the tree.
        /// </summary>
        TWSEQueryData m_CurrentSEQuery = null;
        /// <summary>
        /// The MDX script, NON EMPTY, serialize and subcube handlers add nothing while this is
        /// null.
        /// </summary>
        TWEvent m_CurrentEvent = null;
        TreeGridView m_TreeGridView;
        public Server m_AMO = null;

        internal TraceWatcher()
        {
        }

        internal void AddWatchQuery(string description)
        {
            m_QueryDescriptions.Enqueue(description);
        }

        internal void OnExecuteMdxScriptBegin(TraceEventArgs e)
        {
            if (m_CurrentEvent != null)
            {
                TWExecuteMdxScript s = new TWExecuteMdxScript(e);
                m_CurrentEvent.Add(s);
                SetCurrentEvent(s);
            }
        }

        /// <summary>
        /// Climbs from the cursor to the nearest MDX script node, closing any nodes still open
        /// inside it, then times it and moves to its parent; if none is found the walk ends at null
        /// and stays there.
        /// </summary>
        internal void OnExecuteMdxScriptEnd(TraceEventArgs e)
        {
            while (m_CurrentEvent != null && m_CurrentEvent.GetType() != typeof(TWExecuteMdxScript))
            {
                ResetCurrentEvent();
            }
            if (m_CurrentEvent != null)
            {
                m_CurrentEvent.Duration = e.Duration;
            }
            ResetCurrentEvent();
        }

        //==========================================================================

        internal void OnNonEmptyBegin(TraceEventArgs e)
        {
            if (m_CurrentEvent != null)
            {
                // An open calculate-axes node is closed first, so NON EMPTY becomes its sibling
                // under the query rather than its child.
                if (m_CurrentEvent.GetType() == typeof(TWCalculateAxes))
                    ResetCurrentEvent();

                TWNonEmpty n = new TWNonEmpty(e);
                m_CurrentEvent.Add(n);
                SetCurrentEvent(n);
            }
        }

        internal void OnNonEmptyEnd(TraceEventArgs e)
        {
            // Same climb as OnExecuteMdxScriptEnd, stopping at the nearest NON EMPTY node.
            while (m_CurrentEvent != null && m_CurrentEvent.GetType() != typeof(TWNonEmpty))
            {
                ResetCurrentEvent();
            }
            if (m_CurrentEvent != null)
            {
                m_CurrentEvent.Duration = e.Duration;
            }
            ResetCurrentEvent();
        }

        //==========================================================================

        internal void OnPartitionQuery(TraceEventArgs e)
        {
            // Created on the first read with this event's args; a verbose subcube end later
            // replaces them.
            if (m_CurrentSEQuery == null)
                m_CurrentSEQuery = new TWSEQueryData(e);

            TWEvent Q = null;
            // Reads whose text ends in "aggregation." become aggregation nodes; all others become
            // partition nodes, both named after the object.
            if (e.TextData.EndsWith("aggregation."))
            {
                TWAggregation A = new TWAggregation(e);
                A.AggregationName = e.ObjectName;
                Q = A;
            }
            else
            {
                TWPartition P = new TWPartition(e);
                P.PartitionName = e.ObjectName;
                Q = P;
            }
            m_CurrentSEQuery.Add(Q);
        }

        //==========================================================================

        internal void OnQueryBegin(TraceEventArgs e)
        {
            // With no description queued, m_CurrentQuery is cleared so the query's end draws
            // nothing, though the cursor is left where it was.
            if (m_QueryDescriptions.Count == 0)
            {
                m_CurrentQuery = null;
            }
            else
            {
                string Desc = m_QueryDescriptions.Dequeue();
                TWQuery twq = new TWQuery(e, Desc);
                m_Events.Add(twq);
                SetCurrentEvent(twq);
                m_CurrentQuery = twq;
                // A cells query opens a calculate-axes node so that the events that follow nest
                // under it until NON EMPTY or serialize begins.
                if (e.EventSubclass == TraceEventSubclass.QueryCellsBegin)
                {
                    TWCalculateAxes A = new TWCalculateAxes(e);
                    m_CurrentQuery.Add(A);
                    SetCurrentEvent(A);
                }
            }
        }

        //==========================================================================

        internal void OnQueryEnd(TraceEventArgs e)
        {
            if (m_CurrentQuery != null)
            {
                m_CurrentQuery.Duration = e.Duration;
                // Moves the cursor one level up from wherever it currently is.
                ResetCurrentEvent();

                VisualizeTrace v = new VisualizeTrace(Visualize);
                // Invoke runs Visualize on the thread that owns the grid and blocks until it
                // finishes.
                m_TreeGridView.Invoke(v, m_TreeGridView);
            }
        }

        //==========================================================================

        internal void OnQuerySubcubeExEnd(TraceEventArgs e)
        {
            if (m_CurrentEvent != null)
            {
                string measureGroupName = null;
                // The last three segments name database, cube and measure group; for A.B.C.D,
                // length 4, these are B, C and D at indexes 1 to 3.
                string[] coomaPath = e.ObjectPath.Split(new char[] { '.' });
                if (m_AMO != null)
                {
                    int nSubcubePlen = coomaPath.Length;
                    if (nSubcubePlen >= 3)// Database.Cube.Measure group
                    {
                        Database dSubcube;
                        Cube cSubcube;
                        MeasureGroup measureGroup;
                        // The label uses the name read from the measure group object, not the path
                        // segment.
                        dSubcube = m_AMO.Databases[coomaPath[nSubcubePlen - 3]];
                        cSubcube = dSubcube.Cubes[coomaPath[nSubcubePlen - 2]];
                        measureGroup = cSubcube.MeasureGroups[coomaPath[nSubcubePlen - 1]];
                        measureGroupName = measureGroup.Name;
                    }
                }
                // Closes the pending SE query: it takes this event's args, measure group name and
                // duration, is attached under the cursor, and is cleared so the next read starts a
                // new one. If no read came first, a childless node is created here.
                if (e.EventSubclass == TraceEventSubclass.SubcubeVerboseEnd)
                {
                    if (m_CurrentSEQuery == null)
                        m_CurrentSEQuery = new TWSEQueryData(e);
                    else
                        m_CurrentSEQuery.m_TraceEventArgs = e;

                    m_CurrentSEQuery.m_MeasureGroupName = measureGroupName;
                    m_CurrentSEQuery.Duration = e.Duration;
                    m_CurrentEvent.Add(m_CurrentSEQuery);
                    m_CurrentSEQuery = null;
                }
                else
                {
                    // Other subclasses add a cache leaf without a duration.
                    TWCacheData c = new TWCacheData(e);
                    c.m_MeasureGroupName = measureGroupName;
                    m_CurrentEvent.Add(c);
                }
            }
        }

        //==========================================================================

        internal void OnSerializeBegin(TraceEventArgs e)
        {
            if (m_CurrentEvent != null)
            {
                // As in OnNonEmptyBegin, an open calculate-axes node is closed so that serialize
                // sits beside it.
                if (m_CurrentEvent.GetType() == typeof(TWCalculateAxes))
                    ResetCurrentEvent();

                TWSerialize w = new TWSerialize(e);
                m_CurrentEvent.Add(w);
                SetCurrentEvent(w);
            }
        }

        internal void OnSerializeEnd(TraceEventArgs e)
        {
            if (m_CurrentEvent != null)
            {
                // Like the other end handlers, this loop stops at null when no serialize node is
                // open above the current one.
                while (m_CurrentEvent != null && m_CurrentEvent.GetType() != typeof(TWSerialize))
                {
                    ResetCurrentEvent();
                }
                if (m_CurrentEvent != null)
                {
                    m_CurrentEvent.Duration = e.Duration;
                }
                ResetCurrentEvent();
            }
        }

        //==========================================================================

        void ResetCurrentEvent()
        {
            // On the query root the parent is null, which leaves the cursor null.
            if (m_CurrentEvent != null)
            {
                m_CurrentEvent = m_CurrentEvent.m_Parent;
            }
        }

        void SetCurrentEvent(TWEvent e)
        {
            m_CurrentEvent = e;
        }

        public delegate void VisualizeTrace(TreeGridView treeGridView);
        /// <summary>
        /// Groups and ratios are computed on the finished tree just before drawing. Passing the
        /// query duration as both total and parent makes each top-level child's two ratios equal.
        /// The root row gets image 1 and empty ratio columns.
        /// </summary>
        internal void Visualize(TreeGridView treeGridView)
        {
            if (m_CurrentQuery != null)
            {
                long TotalDuration = m_CurrentQuery.Duration;
                m_CurrentQuery.Regroup();
                m_CurrentQuery.UpdateRatios(TotalDuration, TotalDuration);

                TreeGridNode root = treeGridView.Nodes.Add(
                    m_CurrentQuery.GetLabel(),
                    m_CurrentQuery.Duration.ToString(),
                    "",
                    "");
                root.ImageIndex = 1;
                foreach (TWEvent ev in m_CurrentQuery.m_SubEvents)
                {
                    ev.Visualize(root);
                }
                root.Expand();
            }
        }

        /// <summary>
        /// Must be set before the first tracked query ends, because OnQueryEnd invokes on it.
        /// </summary>
        internal TreeGridView TreeGridView
        {
            set { m_TreeGridView = value; }
        }
    }
}
