/*
 * Holds the parser's shared types: an abstract text source that marks ranges by start position and
 * length, a position holder, a named parameter, expression data types, and a parse exception
 * carrying a position.
 */
using System;
using System.Drawing;

namespace MDXParser
{
    // The text being parsed: the parser colours its tokens and marks errors through it
    public abstract class Source
    {
        public Locator StartLocation;
        public abstract Source Clone();
        public abstract void DrawWigglyLine(int pos, int len);
        public abstract void SetColor(int pos, int len, Color color);
    }

    public class Locator
    {
        public int Position;
        public Locator() { }
        public Locator(int position)
        {
            Position = position;
        }
    }

    public class MDXParameter
    {
        public string Name;
        public object Value;
    }

    public enum MDXDataType { Unknown, Void, MDXNumber, MDXString, Boolean, Tuple, Dimension, Hierarchy, Level, Missing, Error }

    public class MDXParserException : Exception
    {
        /// <summary>
        /// Set from the constructor argument; MainForm's catch writes only the message to the log,
        /// not this position.
        /// </summary>
        public int Position;
        public MDXParserException(string message, int position) : base(message)
        {
            Position = position;
        }
    }
}
