using System;

namespace QuaviTix.Serialization
{
    /// <summary>
    /// Names the file that the values of the marked type are saved under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    public class ClassFileNameAttribute : Attribute
    {
        public ClassFileNameAttribute(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
