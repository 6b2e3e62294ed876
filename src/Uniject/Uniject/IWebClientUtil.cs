using System.Text;

namespace Uniject
{
    /// <summary>
    /// Escapes and unescapes URL text.
    /// </summary>
    public interface IWebClientUtil
    {
        string UnEscapeURL(string s, Encoding e);

        string UnEscapeURL(string s);

        string EscapeURL(string s, Encoding e);

        string EscapeURL(string s);
    }
}
