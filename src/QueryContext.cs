/*
 * Prepares a query context from a parsed SELECT. It keeps the node and starts the base context on
 * the cube. It then replays each WITH definition as a CREATE statement on the connection, reusing
 * one command that carries the query parameters. Finally it evaluates the slicer to move the
 * context coordinates to its first tuple.
 */
using MDXParser;
using Microsoft.AnalysisServices.AdomdClient;

namespace MDXStudio
{
    class QueryContext : Context
    {

        public MDXSelectNode m_Select;

        public void SetSelect(MDXSelectNode select, AdomdConnection Connection, string cube)
        {
            m_Select = select;
            StartContext(Connection, cube);
            
            AdomdCommand Command = Connection.CreateCommand();
            if (select.Params != null)
            {
                foreach (MDXParameter m in select.Params)
                {
                    Command.Parameters.Add(m.Name, m.Value);
                }
            }

            // first run any withs
            foreach (MDXWithNode w in select.Withs)
            {
                // Each WITH is created on the connection before the slicer query runs, so a slicer
                // that refers to these definitions can resolve.
                Command.CommandText = string.Format("CREATE {0}",  w.GetMDXWithCube(cube));
                Command.ExecuteNonQuery();
            }

            // then any slicer
            if (select.Where != null)
            {
                // The doubled braces are literal braces. For cube "Sales" this yields "SELECT {
                // <slicer> } ON 0, {} ON 1 FROM [Sales]", so only the slicer tuples come back on
                // the columns.
                Command.CommandText = string.Format("SELECT {{ {0} }} ON 0, {{}} ON 1 FROM [{1}]", select.Where.GetDebugMDX(), cube);
                CellSet Result = Command.ExecuteCellSet();
                // An empty slicer result leaves the coordinates unchanged. Otherwise only the
                // first position is used.
                if (Result.Axes[0].Positions.Count > 0)
                {
                    this.UpdateCoordinates(Result.Axes[0].Positions[0], Result.OlapInfo.AxesInfo.Axes[0]);
                }
            }
        }
    }
}
