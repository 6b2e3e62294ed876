// Stand-in for Unity 5's UnityEngine.SystemInfo: the machine as far as .NET tells it; no graphics device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        /// <summary>
        /// Megabytes of memory available to the program.
        /// </summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static string processorType
        {
            get { return RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        /// <summary>
        /// Unknown: 0.
        /// </summary>
        public static int processorFrequency
        {
            get { return 0; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static string graphicsDeviceVendor
        {
            get { return string.Empty; }
        }

        public static string graphicsDeviceVersion
        {
            get { return string.Empty; }
        }

        public static int graphicsShaderLevel
        {
            get { return 0; }
        }

        public static bool supportsImageEffects
        {
            get { return false; }
        }
    }
}
