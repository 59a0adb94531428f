using System;
using System.Linq;

namespace RalnoDor.Examples
{
    /// <summary>
    /// Runs the example of the part whose number is given: the static Run of class Example{number}.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var example = args.Length > 0 ? Type.GetType($"RalnoDor.Examples.Example{args[0]}") : null;
            if (example == null)
            {
                Console.WriteLine("Usage: Examples.exe <part number> [arguments], e.g. Examples.exe 006");
                return 1;
            }

            example.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
            return 0;
        }
    }
}
