using Microsoft.AnalysisServices.AdomdClient;

namespace MDXStudio
{
    /// <summary>
    /// A hierarchy and a member within it.
    /// </summary>
    internal class Coordinate
    {
        /// <summary>
        /// Stores the given hierarchy and member without checking that they belong together.
        /// </summary>
        internal Coordinate(OlapInfoHierarchy h, Member m)
        {
            Hierarchy = h;
            Member = m;
        }

        internal OlapInfoHierarchy Hierarchy;	// Hierarchy
        internal Member Member;						// Member
    }
}
