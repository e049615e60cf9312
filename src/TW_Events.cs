/*
 * Models one traced query as a tree of timed nodes and draws it into a tree grid. Each node keeps
 * the trace event it came from, its children, a duration and a group count, and subclasses only
 * supply the row label and image index. Before drawing, Regroup collapses runs of equal leaf rows
 * and UpdateRatios fills the two percentage columns, because Visualize only reads the stored
 * ratios. Visualize then walks the tree depth first and adds one grid row per shown node under its
 * parent's row.
 */
using System.Collections.Generic;
using Microsoft.AnalysisServices;
using AdvancedDataGridView;

namespace MDXStudio
{
    /// <summary>
    /// Base tree node; m_Parent and m_SubEvents are the links the watcher climbs and descends as
    /// trace events arrive.
    /// </summary>
    abstract class TWEvent 
    {
        long m_Duration;
        /// <summary>
        /// Number of trace events folded into this node by Regroup; starts at 1 and drives the "(n
        /// times)" suffix in Visualize.
        /// </summary>
        int m_GroupCount = 1;
        internal TWEvent m_Parent;
        float m_RatioToParent;
        float m_RatioToTotal;
        internal List<TWEvent> m_SubEvents = new List<TWEvent>();
        /// <summary>
        /// Visualize stores this in the row Tag, and the watcher may replace it on a pending SE
        /// query.
        /// </summary>
        internal TraceEventArgs m_TraceEventArgs;

        internal TWEvent(TraceEventArgs e)
        {
            m_TraceEventArgs = e;
        }

        /// <summary>
        /// Sets the child's m_Parent as well, and the watcher's upward walk depends on that link,
        /// so children should be attached through Add.
        /// </summary>
        internal void Add(TWEvent e)
        {
            e.m_Parent = this;
            m_SubEvents.Add(e);
        }

        internal abstract string GetLabel();

        internal virtual int GetImageIndex()
        {
            return 0;
        }

        /// <summary>
        /// Durations add and group counts add, so merging count 2 and duration 10 into count 1 and
        /// duration 5 gives count 3 and duration 15.
        /// </summary>
        void Merge(TWEvent e)
        {
            this.Duration += e.Duration;
            this.m_GroupCount += e.m_GroupCount;
        }

        /// <summary>
        /// Merges each leaf into the leaf kept just before it when their labels match; a non-leaf
        /// child is regrouped recursively and breaks the run. Example: Partition 'A' (10),
        /// Partition 'A' (5), an SE query with children, Partition 'A' (3) become Partition 'A' 15
        /// with count 2, the SE query, and Partition 'A' 3.
        /// </summary>
        internal void Regroup()
        {
            TWEvent LastEvent = null;
            List<TWEvent> newSubEvents = new List<TWEvent>();
            foreach (TWEvent e in m_SubEvents)
            {
                if (e.m_SubEvents.Count == 0)
                {
                    // Leaf node
                    if (LastEvent != null && LastEvent.GetLabel() == e.GetLabel())
                    {
                        LastEvent.Merge(e);
                    }
                    else
                    {
                        newSubEvents.Add(e);
                        LastEvent = e;
                    }
                }
                else
                {
                    // non leaf node
                    e.Regroup();
                    newSubEvents.Add(e);
                    LastEvent = null;
                }
            }
            // The list is rebuilt rather than edited because the loop above enumerates it.
            m_SubEvents = newSubEvents;
        }

        /// <summary>
        /// Each child gets this node's duration as its parent duration while the total is passed
        /// unchanged. A zero divisor yields 0 rather than infinity or NaN. Example: total 200,
        /// parent 50, own 25 gives 0.125 and 0.5.
        /// </summary>
        internal void UpdateRatios(long TotalDuration, long ParentDuration)
        {
            if (0L == TotalDuration)
                m_RatioToTotal = 0.0F;
            else
                m_RatioToTotal = (float)m_Duration / (float)TotalDuration;

            if (0L == ParentDuration)
                m_RatioToParent = 0.0F;
            else
                m_RatioToParent = (float)m_Duration / (float)ParentDuration;

            foreach (TWEvent e in m_SubEvents)
            {
                e.UpdateRatios(TotalDuration, m_Duration);
            }
        }

        internal void Visualize(TreeGridNode root)
        {
            // && binds tighter than ||, so a node is skipped only when it has no children, is a
            // calculate-axes, MDX script or serialize node, and lasts 16 or less.
            if (m_SubEvents.Count > 0
                || GetType() != typeof(TWCalculateAxes)
                && GetType() != typeof(TWExecuteMdxScript)
                && GetType() != typeof(TWSerialize)
                || Duration > 16)
            {
                // The p format prints the ratio as a percentage in the current culture.
                string strRatioToTotal = string.Format("{0:p}", RatioToTotal);
                string strRatioToParent = string.Format("{0:p}", RatioToParent);
                string Lbl = null;
                // Merged rows get the count appended, for example Partition 'A' (3 times).
                if (1 == this.m_GroupCount)
                    Lbl = GetLabel();
                else
                    Lbl = string.Format("{0} ({1} times)", GetLabel(), m_GroupCount);

                TreeGridNode node = root.Nodes.Add(Lbl,
                    Duration.ToString(),
                    strRatioToTotal,
                    strRatioToParent);

                node.Tag = m_TraceEventArgs;
                node.ImageIndex = GetImageIndex();
                int nNonAggregateSubEvents = 0;
                long durationOtherSubEvents = 0L;
                // Only the first 100 children are drawn, with indexes 0 to 99; the durations of
                // the rest are summed into one summary row.
                foreach (TWEvent e in m_SubEvents)
                {
                    if (nNonAggregateSubEvents < 100)
                        e.Visualize(node);
                    else
                        durationOtherSubEvents += e.Duration;
                    // The counter keeps rising past 100, so exactly 100 children add no summary
                    // row, while 101 do.
                    nNonAggregateSubEvents++;
                }
                if (nNonAggregateSubEvents > 100)
                    node.Nodes.Add("More nodes suppressed", durationOtherSubEvents.ToString(), "", "");
            }
        }

        internal long Duration
        {
            get { return m_Duration; }
            set { m_Duration = value; }
        }

        internal int GroupCount
        {
            get { return m_GroupCount; }
        }

        internal float RatioToParent
        {
            get { return m_RatioToParent; }
        }

        internal float RatioToTotal
        {
            get { return m_RatioToTotal; }
        }
    }

    class TWAggregation : TWEvent
    {
        internal string AggregationName;

        internal TWAggregation(TraceEventArgs e)
            : base(e)
        {
        }
        internal override int GetImageIndex()
        {
            return 7;
        }

        internal override string GetLabel()
        {
            return string.Format("Aggregation '{0}'", AggregationName);
        }
    }

    /// <summary>
    /// Leaf for a non-verbose subcube end; the watcher never sets its duration, so it shows 0.
    /// </summary>
    class TWCacheData: TWEvent
    {
        internal string m_MeasureGroupName;

        internal TWCacheData(TraceEventArgs e)
            : base(e)
        {
        }

        internal override int GetImageIndex()
        {
            return 6;
        }

        internal override string GetLabel()
        {
            // The name is null when the watcher had no server connection or the object path had
            // fewer than three parts.
            if (m_MeasureGroupName != null)
                return string.Format("Cache from Measure Group '{0}'", m_MeasureGroupName);
            else
                return "Cache from Measure Group";
        }
    }

    /// <summary>
    /// Opened under a cells query and closed by the next NON EMPTY or serialize begin; no handler
    /// sets its duration.
    /// </summary>
    class TWCalculateAxes : TWEvent
    {
        internal TWCalculateAxes(TraceEventArgs e)
            : base(e)
        {
        }
        internal override int GetImageIndex()
        {
            return 4;
        }

        internal override string GetLabel()
        {
            return "Calculate axes";
        }
    }

    class TWExecuteMdxScript : TWEvent
    {
        internal TWExecuteMdxScript(TraceEventArgs e)
            :base(e)
        {
        }
        internal override int GetImageIndex()
        {
            return 5;
        }

        internal override string GetLabel()
        {
            return "Execute MDX Script";
        }
    }

    class TWNonEmpty : TWEvent
    {
        internal TWNonEmpty(TraceEventArgs e)
            : base(e)
        {
        }

        internal override string GetLabel()
        {
            return "NON EMPTY";
        }
    }

    class TWPartition : TWEvent
    {
        internal string PartitionName;

        internal TWPartition(TraceEventArgs e)
            : base(e)
        {
        }

        internal override int GetImageIndex()
        {
            return 2;
        }

        internal override string GetLabel()
        {
            return string.Format("Partition '{0}'", PartitionName);
        }

    }

    /// <summary>
    /// Root node of one watched query; its label is the description queued through AddWatchQuery.
    /// </summary>
    class TWQuery : TWEvent
    {
        string m_Desc;
        internal TWQuery(TraceEventArgs e, string desc)
            : base(e)
        {
            m_Desc = desc;
        }

        internal override int GetImageIndex()
        {
            return 1;
        }

        internal override string GetLabel()
        {
            return m_Desc;
        }
    }

    /// <summary>
    /// Collects the partition and aggregation reads that precede a verbose subcube end, from which
    /// it takes its measure group and duration.
    /// </summary>
    class TWSEQueryData : TWEvent
    {
        internal string m_MeasureGroupName;


        internal TWSEQueryData(TraceEventArgs e)
            : base(e)
        {            
        }

        internal override int GetImageIndex()
        {
            return 3;
        }

        internal override string GetLabel()
        {
            if (m_MeasureGroupName != null)
                return string.Format("SE query to Measure Group '{0}'", m_MeasureGroupName);
            else
                return "SE query to Measure Group";
            }
    }

    class TWSerialize : TWEvent
    {
        internal TWSerialize(TraceEventArgs e)
            : base(e)
        {
        }

        internal override string GetLabel()
        {
            return "Serialize results";
        }
    }
}
