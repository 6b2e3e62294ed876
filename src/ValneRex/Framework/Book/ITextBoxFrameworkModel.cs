/*
 * A text box model holds its sentences as strings and returns its text.
 */
using System.Collections.Generic;

namespace ValneRex.Framework.Book
{
    public interface ITextBoxFrameworkModel
    {
        List<string> Sentences { get; }

        string GetText();
    }
}
