/*
 * Runs the installer executable under mono as a separate process and checks what it leaves behind:
 * create.py copied into a Python folder's Lib/site-packages, and that folder stored as CreatePath
 * under HKLM\SOFTWARE\iRobotCreateSimulator. Start launches the installer, Gui's xdotool calls
 * answer any dialog it shows, and Run then waits for its exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs EclipsePluginInstaller.exe as its users do.
    /// </summary>
    public class InstallerTests
    {
        /// <summary>
        /// Four levels above the test binaries' folder; the install test compares the copied file
        /// with EclipsePluginInstaller/src/create.py under it.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));

        private static Process Start(string Argument, string Home = null)
        {
            ProcessStartInfo Info = new ProcessStartInfo("mono", "EclipsePluginInstaller.exe " + Argument) { UseShellExecute = false };
            // A different HOME changes what the folder dialog lists under Personal, so the install
            // test can point it at a scratch folder.
            if (Home != null)
                Info.EnvironmentVariables["HOME"] = Home;
            return Process.Start(Info);
        }

        private static int Run(Process Installer)
        {
            // Fails after 60 s instead of reading ExitCode from a process still running, which
            // would throw.
            Assert.True(Installer.WaitForExit(60000));
            return Installer.ExitCode;
        }

        private static string SitePackages(string Python, string File = "")
        {
            return Path.Combine(Python, "Lib", "site-packages", File);
        }

        private static string StoredPath()
        {
            using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\iRobotCreateSimulator"))
            {
                // Null both when the key is missing and when it has no CreatePath value.
                return Key == null ? null : (string)Key.GetValue("CreatePath");
            }
        }

        [Fact]
        public void InstallWritesCreatePyIntoTheChosenPythonFolder()
        {
            // Mono's folder dialog shows My Computer > HDD and Personal ($HOME), which holds just Python.
            string Home = Gui.TempFolder();
            string Python = Path.Combine(Home, "Python");
            Directory.CreateDirectory(SitePackages(Python));
            File.WriteAllText(Path.Combine(Python, "python.exe"), "");

            Process Installer = Start("Install", Home);
            // Waits for the folder dialog to be visible and clicks it, so the key presses below
            // reach it.
            Gui.Click("Browse For Folder");
            // Down to Personal (the first Down may only focus the tree), open it, down to Python, OK.
            Gui.Xdotool("sleep 2 key --delay 1000 Down Down Down Down Right Down Return");

            Assert.Equal(0, Run(Installer));
            // The installed file must have the same text as the source create.py.
            Assert.Equal(File.ReadAllText(Path.Combine(Root, "EclipsePluginInstaller", "src", "create.py")), File.ReadAllText(SitePackages(Python, "create.py")));
            Assert.Equal(Python, StoredPath());
        }

        [Fact]
        public void RemoveDeletesCreatePyAndTheStoredFolder()
        {
            string Python = Gui.TempFolder();
            Directory.CreateDirectory(SitePackages(Python));
            File.WriteAllText(SitePackages(Python, "create.py"), "");
            File.WriteAllText(SitePackages(Python, "create.pyc"), "");
            using (RegistryKey Key = Registry.LocalMachine.OpenSubKey("SOFTWARE", true).CreateSubKey("iRobotCreateSimulator"))
            {
                Key.SetValue("CreatePath", Python);
                // Writes the value out at once so that the installer process, started right after,
                // can read it.
                Key.Flush();
            }

            Assert.Equal(0, Run(Start("Remove")));
            Assert.False(File.Exists(SitePackages(Python, "create.py")));
            Assert.False(File.Exists(SitePackages(Python, "create.pyc")));
            // Both files are gone and StoredPath finds nothing, whether the key or only its value
            // was removed.
            Assert.Null(StoredPath());
            // Nothing installed any more: still a success.
            Assert.Equal(0, Run(Start("Remove")));
        }

        [Theory]
        [InlineData("")]
        [InlineData("Uninstall")]
        public void AnyOtherArgumentShowsItsMessageAndFails(string Argument)
        {
            Process Installer = Start(Argument);
            Gui.Click("^OK$");
            // -1 & 0xFF is 255: an exit status keeps only its low byte, so an exit code of -1
            // reads back as 255.
            Assert.Equal(-1 & 0xFF, Run(Installer));
        }
    }
}
