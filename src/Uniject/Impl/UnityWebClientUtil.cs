using System.Text;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// URL escaping through Unity's WWW helpers; the overloads without an encoding use UTF-8.
    /// </summary>
    public class UnityWebClientUtil : IWebClientUtil
    {
        public string UnEscapeURL(string s, Encoding e)
        {
            return WWW.UnEscapeURL(s, e);
        }

        public string UnEscapeURL(string s)
        {
            return WWW.UnEscapeURL(s, Encoding.UTF8);
        }

        public string EscapeURL(string s, Encoding e)
        {
            return WWW.EscapeURL(s, e);
        }

        public string EscapeURL(string s)
        {
           return WWW.EscapeURL(s, Encoding.UTF8);
        }
    }
}
