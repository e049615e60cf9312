// Stand-in for the AMO library (Microsoft.AnalysisServices, not served): talks to the stand-in server stubs/xmla_server.py.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Microsoft.AnalysisServices
{
    public enum TraceEventClass
    {
        QueryBegin, QueryEnd, QuerySubcube, QuerySubcubeVerbose, ProgressReportEnd, CalculateNonEmptyBegin,
        CalculateNonEmptyEnd, ExecuteMdxScriptBegin, ExecuteMdxScriptEnd, SerializeResultsBegin, SerializeResultsEnd
    }

    public enum TraceEventSubclass
    {
        MdxQuery, QueryCellsBegin, SubcubeVerboseEnd, NonCacheData, CacheData
    }

    public enum TraceColumn
    {
        EventClass, EventSubclass, TextData, Duration, ObjectName, ObjectPath
    }

    public delegate void TraceEventHandler(object sender, TraceEventArgs e);

    public class TraceEventArgs : EventArgs
    {
        public TraceEventClass EventClass { get; internal set; }
        public TraceEventSubclass EventSubclass { get; internal set; }
        public string TextData { get; internal set; }
        public long Duration { get; internal set; }
        public string ObjectName { get; internal set; }
        public string ObjectPath { get; internal set; }
    }

    public class Server : NamedComponent
    {
        internal Uri m_Uri;

        public DatabaseCollection Databases { get; } = new DatabaseCollection();
        public TraceCollection Traces { get; }
        public bool Connected { get; private set; }

        public Server()
        {
            Traces = new TraceCollection(this);
        }

        public void Connect(string connectionString)
        {
            // Only Data Source counts, e.g. "Data Source=http://127.0.0.1:8080/xmla"
            Match m = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            // This stub accepts only a Data Source holding an absolute URL and throws otherwise,
            // unlike AMO, which also takes a plain server name and other connection string
            // properties.
            if (!m.Success || !Uri.TryCreate(m.Groups[1].Value.Trim(), UriKind.Absolute, out m_Uri))
                throw new ArgumentException("The connection string names no server URL (Data Source=http://host:port/xmla): " + connectionString);
            string[] lines = Get("/meta");
            Databases.Clear();
            Name = lines[0];
            for (int i = 1; i < lines.Length; i++)
            {
                // database, cube, measure group
                string[] f = lines[i].Split('\t');
                Database d = Databases.Find(x => x.Name == f[0]);
                if (d == null)
                    Databases.Add(d = new Database { Name = f[0] });
                Cube c = d.Cubes.Find(x => x.Name == f[1]);
                if (c == null)
                    d.Cubes.Add(c = new Cube { Name = f[1] });
                c.MeasureGroups.Add(new MeasureGroup { Name = f[2] });
            }
            Connected = true;
        }

        public void Disconnect()
        {
            foreach (Trace t in Traces.ToArray())
                t.Stop();
            Connected = false;
        }

        internal string[] Get(string path)
        {
            try
            {
                using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return client.DownloadString(new Uri(m_Uri, path)).TrimEnd('\n').Split('\n');
                }
            }
            catch (WebException e)
            {
                throw new Exception(string.Format("Cannot reach the Analysis Services server at {0}: {1}", m_Uri, e.Message), e);
            }
        }
    }

    public class NamedComponent
    {
        public string Name { get; set; }
    }

    public class NamedList<T> : List<T> where T : NamedComponent
    {
        public T this[string name]
        {
            get
            {
                return Find(x => x.Name == name) ?? throw new KeyNotFoundException(string.Format("'{0}' was not found on the server.", name));
            }
        }
    }

    public class DatabaseCollection : NamedList<Database> { }
    public class CubeCollection : NamedList<Cube> { }
    public class MeasureGroupCollection : NamedList<MeasureGroup> { }

    public class Database : NamedComponent
    {
        public CubeCollection Cubes { get; } = new CubeCollection();
    }

    public class Cube : NamedComponent
    {
        public MeasureGroupCollection MeasureGroups { get; } = new MeasureGroupCollection();
    }

    public class MeasureGroup : NamedComponent { }

    public class TraceCollection : NamedList<Trace>
    {
        Server m_Server;

        internal TraceCollection(Server server)
        {
            m_Server = server;
        }

        public Trace Add(string name)
        {
            Trace t = new Trace(m_Server, name);
            Add(t);
            return t;
        }
    }

    public class TraceEventCollection : List<TraceEvent>
    {
        public TraceEvent Add(TraceEventClass eventClass)
        {
            TraceEvent e = new TraceEvent(eventClass);
            Add(e);
            return e;
        }
    }

    public class TraceColumnCollection : List<TraceColumn> { }

    public class TraceEvent
    {
        internal TraceEventClass m_Class;

        internal TraceEvent(TraceEventClass eventClass)
        {
            m_Class = eventClass;
        }

        public TraceColumnCollection Columns { get; } = new TraceColumnCollection();
    }

    public class Trace : NamedComponent
    {
        Server m_Server;
        Thread m_Thread;
        volatile bool m_Running;

        public TraceEventCollection Events { get; } = new TraceEventCollection();
        public event TraceEventHandler OnEvent;

        internal Trace(Server server, string name)
        {
            m_Server = server;
            Name = name;
        }

        // The definition lives here, so there is nothing to send.
        public void Update() { }

        public void Start()
        {
            if (m_Running)
                return;
            // Only events after this point are delivered: the first line of the answer is the last id.
            long after = long.Parse(m_Server.Get("/trace?after=" + long.MaxValue)[0]);
            m_Running = true;
            m_Thread = new Thread(() => Poll(after)) { IsBackground = true, Name = "Trace " + Name };
            m_Thread.Start();
        }

        // Not waiting for the thread: a handler on it may be waiting for the thread that stops it.
        public void Stop()
        {
            m_Running = false;
            m_Thread = null;
        }

        /// <summary>
        /// This stub only removes the trace from the local collection, unlike AMO, where Drop
        /// deletes the trace from the server.
        /// </summary>
        public void Drop()
        {
            Stop();
            m_Server.Traces.Remove(this);
        }

        void Poll(long after)
        {
            while (m_Running)
            {
                string[] lines;
                try
                {
                    lines = m_Server.Get("/trace?after=" + after);
                }
                catch (Exception)
                {
                    // the server may be restarting; try again
                    Thread.Sleep(1000);
                    continue;
                }
                for (int i = 1; i < lines.Length && m_Running; i++)
                {
                    // id, class, subclass, text, duration, object name, object path; the server escapes \\ \t \n \r
                    string[] f = lines[i].Split('\t');
                    after = long.Parse(f[0]);
                    TraceEventClass c;
                    if (!Enum.TryParse(f[1], out c))
                        continue;
                    TraceEvent wanted = Events.Find(x => x.m_Class == c);
                    if (wanted == null)
                        continue;
                    TraceEventArgs e = new TraceEventArgs { EventClass = c };
                    TraceEventSubclass s;
                    if (wanted.Columns.Contains(TraceColumn.EventSubclass) && Enum.TryParse(f[2], out s))
                        e.EventSubclass = s;
                    if (wanted.Columns.Contains(TraceColumn.TextData))
                        e.TextData = Regex.Unescape(f[3]);
                    if (wanted.Columns.Contains(TraceColumn.Duration))
                        e.Duration = long.Parse(f[4]);
                    if (wanted.Columns.Contains(TraceColumn.ObjectName))
                        e.ObjectName = Regex.Unescape(f[5]);
                    if (wanted.Columns.Contains(TraceColumn.ObjectPath))
                        e.ObjectPath = Regex.Unescape(f[6]);
                    TraceEventHandler handler = OnEvent;
                    if (handler != null)
                        handler(this, e);
                }
                Thread.Sleep(200);
            }
        }
    }
}
