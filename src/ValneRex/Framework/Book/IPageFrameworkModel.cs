/*
 * A page model holds a list of text box models and returns its text.
 */
using System.Collections.Generic;

namespace ValneRex.Framework.Book
{
    public interface IPageFrameworkModel
    {
        List<ITextBoxFrameworkModel> Boxes { get; }

        string GetText();
    }
}
