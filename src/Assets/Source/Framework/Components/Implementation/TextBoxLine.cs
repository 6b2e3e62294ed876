/*
 * Holds one line of text with its line number, and treats two lines as equal when both text and
 * number match.
 */
using System;

namespace Assets.Source.Framework.Components.Implementation
{
    public class TextBoxLine:IEquatable<TextBoxLine>
    {
        public string Text;
        public int LineNumber;

        public TextBoxLine () { }

        public bool Equals(TextBoxLine other)
        {
            return Text == other.Text && LineNumber == other.LineNumber;
        }
    }
}
