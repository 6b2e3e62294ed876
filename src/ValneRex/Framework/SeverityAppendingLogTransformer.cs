/*
 * Prefixes a message with its level name in brackets and upper case, so Warn gives "[WARN] text".
 */
namespace ValneRex.Framework
{
    public class SeverityAppendingLogTransformer : ILogTransformer
    {
        #region Implementation of ILogTransformer

        public string Transform(LogLevel logLevel, string message)
        {
            return string.Format("[{0}] {1}",logLevel.ToString().ToUpper(), message);
        }

        #endregion
    }
}
