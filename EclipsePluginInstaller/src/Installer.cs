/*
 * A command-line helper that installs or removes the create.py Python module, chosen by the first
 * argument ("Install" or "Remove"), and reports the outcome as the process exit code. Installing
 * asks the user for a folder holding python.exe, writes the embedded create.py resource into that
 * folder's Lib\site-packages and records the folder under
 * HKLM\SOFTWARE\iRobotCreateSimulator\CreatePath. Removing reads that recorded folder back,
 * deletes create.py and create.pyc there and then clears the registry value, so the recorded path
 * ties the two runs together.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using CreateInstaller;
namespace EclipsePluginInstaller
{
	class Installer
	{
		const int	ERROR = -1;
		const int	NO_ERROR = 0;

		[STAThread]
		static int Main (string[] args)
		{
			// Any failure returns ERROR (-1) as the exit code; success returns NO_ERROR (0). The
			// argument match is case-sensitive.
			if (args.Length == 0)
			{
				MessageBox.Show ("No argument passed to plugin installer.");
				return ERROR;
			}
			if (args [0] == "Install")
			{
                if (InstallPyCreate() == ERROR)
                    return ERROR;
			}
			else if (args [0] == "Remove")
			{
				if (Remove () == ERROR)
					return ERROR;
			}
			else 
			{
				MessageBox.Show ("Invalid argument passed to plugin installer.");
				return ERROR;
			}
			return NO_ERROR;
		}
		/// <summary>
		/// The registry value is cleared only after the files are gone, so if the user cancels the
		/// in-use retry, the path stays recorded for a later removal.
		/// </summary>
		static int Remove ()
		{
            if (RemovePyCreate() == ERROR)
            {
                return ERROR;
            }
			DeleteRegistryEntries ();
			return NO_ERROR;
		}
		#region iRobot Create simulator install help

        private static int InstallPyCreate()
        {
            string createPath = "";
            FolderBrowserDialog pyFolderDlg = new FolderBrowserDialog();
            pyFolderDlg.Description = "Select the folder containing your Python executable.";
            pyFolderDlg.RootFolder = Environment.SpecialFolder.MyComputer;
            // The dialog repeats until the chosen folder contains python.exe; cancelling returns
            // NO_ERROR without copying anything.
            while (true)
            {
                if (pyFolderDlg.ShowDialog() != DialogResult.OK)
                    return NO_ERROR;
                if (File.Exists (Path.Combine(pyFolderDlg.SelectedPath, "python.exe")))
                {
                    createPath = pyFolderDlg.SelectedPath;
                    break;
                }
                else
                    MessageBox.Show("Python is not installed in the selected directory.");
            }

            if (createPath != "")
            {
                // the folder is remembered only once create.py is in it
                if (!SaveByteArray(CreateInstaller.Properties.Resources.create, Path.Combine(createPath, "Lib", "site-packages", "create.py")))
                    return ERROR;
                SaveCreateInstallPathRegistryValue(createPath);
            }
            else
            {
                MessageBox.Show("Python is not installed.\nThe file create.py cannot be copied to the Python directory.");
            }
            return NO_ERROR;
        }

        /// <summary>
        /// If no path was recorded, or it cannot be read, nothing is deleted and the call still
        /// succeeds.
        /// </summary>
        private static int RemovePyCreate()
        {
            // if the create_path is not an empty string then remove the file
            string createPath = GetCreateInstallPathRegistryValue();
            if (createPath != null && createPath != "")
            {
                while (true)
                {
                    try
                    {
                        // File.Delete does not throw for a missing file, so a create.pyc that was
                        // never compiled is not an error.
                        File.Delete(Path.Combine(createPath, "Lib", "site-packages", "create.py"));
                        File.Delete(Path.Combine(createPath, "Lib", "site-packages", "create.pyc"));
                        break;
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // the Python folder is gone, and create.py with it
                        break;
                    }
                    catch (IOException)
                    {
                        if (MessageBox.Show("The file create.py is in use.  Close any programs that may be using that file and retry.", "File in use", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry)
                            continue;
                        return ERROR;
                    }
                }
            }
            // Can't remove what's not installed. Return success.
            return NO_ERROR;
        }

        /// <summary>
        /// The resource is written in 128-byte blocks through one reused buffer. For a 300-byte
        /// array the blocks are 128, 128 and 44, since at Position 256 the sum 256 + 128 exceeds
        /// 300. Any exception is shown to the user and turned into false.
        /// </summary>
        private static bool SaveByteArray(byte[] ArrayToSave, string SavePath)
        {
            FileStream fs = null;
            try
            {
                // if the file is being re-saved then the old file is being deleted first  
                fs = new FileStream(SavePath, FileMode.Create, FileAccess.Write);
                const int Size = 128;
                // save in 128 byte blocks  
                var Buff = new byte[Size];
                // copy the resource byte array contents to save buffer and write buffer to disk  
                // continue until end of byte length  
                for (int Position = 0; Position < ArrayToSave.Length; Position += Size)
                {
                    int Blocksize;
                    if ((Position + Size) > ArrayToSave.Length)
                        Blocksize = ArrayToSave.Length - Position;
                    else
                        Blocksize = Size;
                    Array.Copy(ArrayToSave, Position, Buff, 0, Blocksize);
                    fs.Write(Buff, 0, Blocksize);
                }

                fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
                return false;
            }
            finally
            {
                // This closes the stream when an exception is thrown before the normal close.
                if (fs != null)
                    fs.Close();
            }
        }
        private static void SaveCreateInstallPathRegistryValue (string Path)
        {
		    RegistryKey rk = Registry.LocalMachine;
		    rk = rk.OpenSubKey ("SOFTWARE",RegistryKeyPermissionCheck.ReadWriteSubTree);
		    // The key is created first so that the writable OpenSubKey on the next line finds it
		    // on a first install.
		    rk.CreateSubKey ("iRobotCreateSimulator");
		    rk = rk.OpenSubKey ("iRobotCreateSimulator",true);
		    rk.SetValue ("CreatePath", Path, RegistryValueKind.String);
        }
		private static string GetCreateInstallPathRegistryValue ()
		{ 
			RegistryKey rk = Registry.LocalMachine;
			rk = rk.OpenSubKey ("SOFTWARE");
			rk = rk.OpenSubKey ("iRobotCreateSimulator");
			// If the iRobotCreateSimulator key does not exist, rk is null and the call throws, so
			// the catch turns a missing key into null. A missing value inside an existing key
			// yields "".
			try
            {
                return (string)rk.GetValue ("CreatePath", "");
            }
			catch {
				return null;
			}
		}

		private static void DeleteRegistryEntries ()
		{
			RegistryKey rk = Registry.LocalMachine;
			rk = rk.OpenSubKey ("SOFTWARE",true);
			rk = rk.OpenSubKey ("iRobotCreateSimulator",true);
			// With false, DeleteValue does not throw when the value is already absent. The key
			// itself is left in place.
			if (rk != null)
				rk.DeleteValue ("CreatePath",false);
		}
		#endregion
	}
}
