/*
 * Measures how much one Analysis Services performance counter changes across a query: the
 * constructor resolves the counter from a server name and version, Start records a first reading
 * and Finish replaces it with the difference. Any failure while resolving leaves m_CounterObject
 * null, which turns Start and Finish into no-ops, and sets m_Value to -1 so GetValueText shows
 * "?". Start must run before Finish, since Finish subtracts whatever m_Value holds.
 */
using System;
using System.Diagnostics;

namespace MDXStudio
{
    /// <summary>
    /// Reads one Analysis Services performance counter before and after a query; any setup failure
    /// leaves the counter null so Start and Finish do nothing, and stores -1 so the value shows "?".
    /// </summary>
    class ASPerfCounter
    {
        private PerformanceCounter m_CounterObject;
        private string m_Description;
        private int m_Value;

        public ASPerfCounter(string server, string version, string category, string name, string description)
        {
            m_Description = description;
            try
            {
                m_CounterObject = new PerformanceCounter();

                String strCategoryName;
                // A name such as "HOST\INST" splits into two parts and a bare "HOST" gives one;
                // three or more parts are rejected.
                String[] arrServerName = server.Split('\\');

                if (arrServerName.Length > 2 || arrServerName.Length < 1)
                {
                    throw new Exception("Invalid server name");
                }

                string strMachine = arrServerName[0];
                if (strMachine.Equals(".") || strMachine.Equals("local") || strMachine.Equals("localhost"))
                {
                    strMachine = Environment.MachineName;
                }
                m_CounterObject.MachineName = strMachine;

                string strVersion = version;
                if (strVersion == "2012")
                {
                    strVersion = "11";
                }
                if (strVersion == "2014")
                {
                    strVersion = "12";
                }

                // On a default instance, version "2012" becomes "MSAS11:cat" with no space, while
                // a version left unmapped, such as "10", gives "MSAS 10:cat"; a named instance
                // "HOST\INST" gives "MSOLAP$INST:cat".
                if (1 == arrServerName.Length)
                {
                    if (strVersion == version)
                    {
                        strCategoryName = String.Format("MSAS {0}:{1}", strVersion, category);
                    } else
                    {
                        strCategoryName = String.Format("MSAS{0}:{1}", strVersion, category);
                    }
                } else
                {
                    strCategoryName = String.Format("MSOLAP${0}:{1}", arrServerName[1], category);
                }

                m_CounterObject.CategoryName = strCategoryName;
                m_CounterObject.CounterName = name;

                // Reading once here makes a missing category or counter throw inside this try, so
                // the failure is caught now rather than during Start.
                m_CounterObject.NextValue();
            }
            catch
            {
                m_CounterObject = null;
                m_Value = -1;
            }
        }

        public void Finish()
        {
            try
            {
                if (m_CounterObject != null)
                {
                    // The Start reading held in m_Value is subtracted from the current one, so
                    // readings of 120 then 150 store 30; the float is truncated to int.
                    m_Value = (int)m_CounterObject.NextValue() - m_Value;
                }
            }
            catch
            { }
        }

        public string GetDescription()
        {
            return m_Description;
        }

        public string GetValueText()
        {
            if (m_Value != -1)
                return m_Value.ToString();
            else
                return "?";
        }

        public void Start()
        {
            try
            {
                if (m_CounterObject != null)
                {
                    m_Value = (int)m_CounterObject.NextValue();
                }
            }
            catch
            { }
        }
    }
}
