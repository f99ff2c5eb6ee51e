/*
 * Each read of tms_mainbundle copies the assembly's embedded resource of that name into a new byte
 * array, reading the whole stream again every time.
 */
using System.IO;

namespace TooManyShrines.Properties
{
    internal static class Resources
    {
        /// <summary>The main asset bundle, embedded in the plug-in's assembly.</summary>
        internal static byte[] tms_mainbundle
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("tms_mainbundle"))
                using (MemoryStream memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
