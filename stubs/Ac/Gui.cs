// Stand-in of the maker's GUI framework (Ac.Gui.Controls): opening a web link.
using System;
using System.Diagnostics;

namespace Ac.Gui.Controls
{
    public static class HttpLinkLauncher
    {
        /// <summary>
        /// Opens the link in the system's browser; where none can be started, says so on the console.
        /// </summary>
        public static void OpenLink(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                Console.WriteLine($"Could not open {url}: {e.Message}");
            }
        }
    }
}
