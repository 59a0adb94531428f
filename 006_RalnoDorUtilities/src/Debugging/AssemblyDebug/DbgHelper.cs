using System.Diagnostics;

namespace RalnoDor.Utilities.Debugging.AssemblyDebug
{
    /// <summary>
    /// Messages of debug builds, written to the debugger's output.
    /// </summary>
    public static class DbgHelper
    {
        public static void Write(string format, params object[] args)
        {
            Debug.WriteLine(string.Format(format, args));
        }
    }
}
