using System;
using System.Windows.Forms;

namespace Roomba_Simulator
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // This returns once MainWindow has closed and its OnFormClosing has shut the parts
            // down.
            Application.Run(new MainWindow());
            // Ends the process here: Mono aborts the background threads of a process whose Main returns, and the
            // network listener, still waiting for PyCreate, would report that abort as a connection error.
            System.Environment.Exit(0);
        }
    }
}
