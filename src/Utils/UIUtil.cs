/*
 * Small helpers for removing items from a list and for showing an exception's message in an error
 * box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MDXStudio.Utils
{
    internal static class UIUtil
    {
        // Removes every occurrence of the given items from the list.
        public static void RemoveList<T>(List<T> list, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                // object.Equals treats two nulls as equal. Every copy of each item is removed, and
                // each item causes a scan of the whole list.
                list.RemoveAll(delegate(T x) { return Equals(x, item); });
            }
        }

        public static void MessageError(IWin32Window owner, Exception ex)
        {
            MessageBox.Show(owner, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
