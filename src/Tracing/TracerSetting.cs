/*
 * Builds the description of a trace subscription: eleven event classes and six columns, with the
 * columns kept as the names of TraceColumn members.
 */
using System.Collections.Generic;
using Microsoft.AnalysisServices;

namespace MDXStudio.Tracing
{
    // The events a trace subscribes to and the columns it asks for.
    internal class TracerSetting
    {
        public List<TraceEventClass> EventTypeList = new List<TraceEventClass>();
        public List<string> PropertyList = new List<string>();

        // Every event class TraceWatcher handles and every column its handlers read.
        public static TracerSetting GetFullSetting()
        {
            // Each call returns a new object with its own lists, so a caller can change them
            // without affecting other callers.
            TracerSetting setting = new TracerSetting();
            setting.EventTypeList.AddRange(new TraceEventClass[] {
                TraceEventClass.QueryBegin,
                TraceEventClass.QueryEnd,
                TraceEventClass.QuerySubcube,
                TraceEventClass.QuerySubcubeVerbose,
                TraceEventClass.ProgressReportEnd,
                TraceEventClass.CalculateNonEmptyBegin,
                TraceEventClass.CalculateNonEmptyEnd,
                TraceEventClass.ExecuteMdxScriptBegin,
                TraceEventClass.ExecuteMdxScriptEnd,
                TraceEventClass.SerializeResultsBegin,
                TraceEventClass.SerializeResultsEnd});
            // ToString gives the enum member name, so the list holds strings such as "TextData"
            // rather than TraceColumn values.
            setting.PropertyList.AddRange(new string[] {
                TraceColumn.EventClass.ToString(),
                TraceColumn.EventSubclass.ToString(),
                TraceColumn.TextData.ToString(),
                TraceColumn.Duration.ToString(),
                TraceColumn.ObjectName.ToString(),
                TraceColumn.ObjectPath.ToString()});
            return setting;
        }
    }
}
