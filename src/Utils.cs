/*
 * Holds connection handles and keeps a query context on an Analysis Services cube. Context creates
 * a subcube over the cube's measures, records each chosen coordinate in m_Coordinates and
 * m_ListView, and makes its member the hierarchy's default with ALTER CUBE; Clear empties both
 * lists and drops the subcube. StartContext must run before UpdateCoordinates, and m_ListView must
 * be set before any other call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.AdomdClient;

namespace MDXStudio
{
    class Connection
    {
        internal Server AMOConnection;
        internal string CurrentCatalog;
        internal string CurrentCube;
        internal AdomdConnection MetadataConnection;
        internal AdomdConnection QueryConnection;
        internal string ServerName;
        internal Server TraceConnection;
    }

    class Context
    {
        AdomdConnection m_Connection;
        string m_Cube;
        bool m_fSubcubeCreated;
        public List<Coordinate> m_Coordinates = new List<Coordinate>();
        public ListView m_ListView;

        private static string EscapeName(string name)
        {
            // Doubles closing brackets so the name stays inside [...]: "A]B" becomes "A]]B".
            return name == null ? null : name.Replace("]", "]]");
        }

        public void Clear()
        {
            m_Coordinates.Clear();
            m_ListView.Items.Clear();

            // The subcube is dropped only on an open connection, and the connection and cube are
            // forgotten only after a drop.
            if (m_Connection != null && m_Connection.State == System.Data.ConnectionState.Open)
            {
                if (m_fSubcubeCreated)
                {
                    AdomdCommand DropCommand = m_Connection.CreateCommand();
                    DropCommand.CommandText = string.Format("DROP SUBCUBE [{0}]", EscapeName(m_Cube));
                    DropCommand.ExecuteNonQuery();

                    m_Connection = null;
                    m_Cube = null;
                }
            }

            m_fSubcubeCreated = false;
        }

        public void StartContext(AdomdConnection Connection, string cube)
        {
            m_Connection = Connection;
            m_Cube = cube;

            AdomdCommand CreateCommand = m_Connection.CreateCommand();
            CreateCommand.CommandText = string.Format("CREATE SUBCUBE [{0}] AS (SELECT Measures.MEMBERS ON 0 FROM [{0}])", EscapeName(m_Cube));
            CreateCommand.ExecuteNonQuery();

            m_fSubcubeCreated = true;
        }

        public void UpdateCoordinate(Coordinate c)
        {
            m_Coordinates.Add(c);

            ListViewItem item = new ListViewItem(c.Hierarchy.Name);
            item.Tag = c;
            item.SubItems.Add(c.Member.Caption);
            
            m_ListView.Items.Add(item);
            item.EnsureVisible();
        }

        public void UpdateCoordinates(Position tuple, OlapInfoAxis axis)
        {
            AdomdCommand command = m_Connection.CreateCommand();

            // Tuple members are paired by index with the axis hierarchies, so the tuple needs at
            // least as many members as the axis has hierarchies.
            for (int i = 0, Count = axis.Hierarchies.Count; i < Count; i++)
            {
                Member m = tuple.Members[i];
                OlapInfoHierarchy h = axis.Hierarchies[i];

                Coordinate coord = new Coordinate(h, m);
                UpdateCoordinate(coord);

                // Each hierarchy's default member is altered in turn, one command per coordinate,
                // reusing one command object.
                command.CommandText = string.Format("ALTER CUBE [{0}] UPDATE DIMENSION {1}, DEFAULT_MEMBER = {2}", EscapeName(m_Cube), h.Name, m.UniqueName);
                command.ExecuteNonQuery();
            }
        }
    }
}
