using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives the programs' windows under Xvfb with xdotool, and makes scratch folders.
    /// </summary>
    static class Gui
    {
        public static void Xdotool(string Arguments)
        {
            using (Process Tool = Process.Start(new ProcessStartInfo("xdotool", Arguments) { UseShellExecute = false }))
            {
                // If xdotool hangs, the test fails after 30 s instead of blocking the whole run.
                Assert.True(Tool.WaitForExit(30000), "xdotool " + Arguments);
            }
        }

        /// <summary>
        /// Waits for the visible window of that name, puts the pointer on it and clicks there.
        /// </summary>
        public static void Click(string WindowName)
        {
            // --sync blocks until such a window exists. %1 is the first window found, and 10 10 is
            // a point inside it, measured from its top left corner.
            Xdotool("search --sync --onlyvisible --name \"" + WindowName + "\" mousemove --window %1 10 10 click 1");
        }

        public static string TempFolder()
        {
            string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Folder);
            return Folder;
        }
    }
}
