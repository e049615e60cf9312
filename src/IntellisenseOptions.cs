/*
 * Options type with no fields; its constructor does nothing.
 */
namespace MDXStudio
{
    internal class IntellisenseOptions
    {
        public IntellisenseOptions()
        {
        }
    }
}
