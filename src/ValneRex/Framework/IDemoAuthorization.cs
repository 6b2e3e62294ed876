/*
 * Checks a demo code through a Task that yields a bool.
 */
using QuaviTix.Tasks;

namespace ValneRex.Framework
{
    public interface IDemoAuthorization
    {
    	Task<bool> ValidateCode(string code);
    }
}
