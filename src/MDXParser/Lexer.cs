/*
 * Splits MDX text into tokens, each with a one-letter kind, its exact text, its start offset and a
 * display colour. Split scans left to right, skips whitespace, and picks the kind from the first
 * one or two characters; strings and bracketed names are closed through Closing, which treats a
 * doubled closer as an escaped one. Apart from whitespace the tokens cover the whole text, and the
 * list always ends with an 'e' token placed at the text length.
 */
using System.Collections.Generic;
using System.Drawing;

namespace MDXParser
{
    // Kind: i identifier, b [name], a &[key], n number, s string, p @param, o operator, c comment, x bad, e end
    class Token
    {
        public char Kind;
        public string Text;
        public int Pos;
        public Color Color;
        public Token(char kind, string text, int pos)
        {
            Kind = kind;
            Text = text;
            Pos = pos;
            // Comments are green, strings red, numbers brown and the rest black; the parser later
            // recolours keywords and function names.
            Color = kind == 'c' ? Color.Green : kind == 's' ? Color.Red : kind == 'n' ? Color.Brown : Color.Black;
        }
        /// <summary>
        /// Invariant upper case, used for case-insensitive keyword and function lookups.
        /// </summary>
        public string Upper { get { return Text.ToUpperInvariant(); } }
    }

    static class Lexer
    {
        // All tokens of the text, comments included, then an end token
        public static List<Token> Split(string text)
        {
            List<Token> list = new List<Token>();
            int p = 0;
            while (true)
            {
                while (p < text.Length && char.IsWhiteSpace(text[p]))
                {
                    p++;
                }
                if (p >= text.Length)
                {
                    break;
                }
                // d is a space past the end of the text, so two-character checks need no bounds
                // test.
                char c = text[p], d = p + 1 < text.Length ? text[p + 1] : ' ';
                // By default a token is one operator character.
                int e = p + 1;
                char kind = 'o';
                if ((c == '-' && d == '-') || (c == '/' && d == '/'))
                {
                    // A line comment stops before the newline, which the whitespace loop then
                    // skips; without a newline it runs to the end.
                    e = text.IndexOf('\n', p);
                    e = e < 0 ? text.Length : e;
                    kind = 'c';
                }
                else if (c == '/' && d == '*')
                {
                    e = text.IndexOf("*/", p + 2);
                    e = e < 0 ? text.Length : e + 2;
                    kind = 'c';
                }
                else if (c == '[' || (c == '&' && d == '['))
                {
                    kind = c == '[' ? 'b' : 'a';
                    // For "&[" the search starts after both characters: in "&[1]" Closing(text, 2,
                    // ']') finds ']' at 3 and returns 4, giving the token "&[1]".
                    e = Closing(text, c == '[' ? p + 1 : p + 2, ']');
                }
                else if (c == '\'' || c == '"')
                {
                    kind = 's';
                    e = Closing(text, p + 1, c);
                }
                else if (char.IsDigit(c))
                {
                    kind = 'n';
                    // Letters and dots are taken too, so "1.5e3" or "12abc" is a single number
                    // token.
                    while (e < text.Length && (char.IsLetterOrDigit(text[e]) || text[e] == '.'))
                    {
                        e++;
                    }
                }
                else if (c == '@' || IsIdChar(c))
                {
                    kind = c == '@' ? 'p' : 'i';
                    // A lone "@" with no identifier characters after it becomes a 'p' token whose
                    // text is just "@".
                    while (e < text.Length && IsIdChar(text[e]))
                    {
                        e++;
                    }
                }
                else if ((c == '<' && (d == '>' || d == '=')) || (c == '>' && d == '='))
                {
                    // Two-character operators "<>", "<=" and ">=" take one more character.
                    e++;
                }
                else if ("(){},.:+-*/=<>;".IndexOf(c) < 0)
                {
                    // Any other character becomes a one-character 'x' token, which no grammar rule
                    // accepts.
                    kind = 'x';
                }
                // Only Closing returns -1, so this covers an unterminated string or bracket, whose
                // token then runs to the end.
                if (e < 0)
                {
                    // unterminated string or bracket
                    e = text.Length;
                    kind = 'x';
                }
                list.Add(new Token(kind, text.Substring(p, e - p), p));
                p = e;
            }
            list.Add(new Token('e', "", text.Length));
            return list;
        }

        static bool IsIdChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$';
        }

        // Position after the closer, a doubled closer being an escape; -1 if unterminated
        static int Closing(string text, int p, char close)
        {
            while (true)
            {
                int e = text.IndexOf(close, p);
                if (e < 0)
                {
                    return -1;
                }
                // For "[a]]b]" searched from 1, ']' at 2 is followed by ']' so the search resumes
                // at 4; ']' at 5 ends the text, so 6 is returned.
                if (e + 1 >= text.Length || text[e + 1] != close)
                {
                    return e + 1;
                }
                p = e + 2;
            }
        }
    }
}
