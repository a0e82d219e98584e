using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Roomba_Simulator
{
    /// <summary>
    /// The environment editor window: hosts the WPF editor control
    /// and opens and saves environment (.ens) files with EnvironmentLoader.
    /// </summary>
    class EnvironmentEditor : Form
    {
        /// <summary>
        /// The WPF editor control EnvironmentLoader fills and reads.
        /// </summary>
        public EnvWindow envWindow1;

        /// <summary>
        /// The filter for the open and save dialogs.
        /// </summary>
        private const string EnvironmentFilter = "Environment files (*.ens)|*.ens";

        /// <summary>
        /// Builds the window: a menu with Open and Save over the hosted editor control.
        /// </summary>
        public EnvironmentEditor()
        {
            Text = "Environment Editor";
            ClientSize = new System.Drawing.Size(520, 570);

            // The WPF editor control filling the window
            envWindow1 = new EnvWindow();
            ElementHost Host = new ElementHost();
            Host.Dock = DockStyle.Fill;
            Host.Child = envWindow1;

            // The menu with Open and Save
            MenuStrip EditorMenu = new MenuStrip();
            EditorMenu.Items.Add("Open…", null, OpenClicked);
            EditorMenu.Items.Add("Save…", null, SaveClicked);

            // Controls dock in reverse order of adding, so the menu added last takes the top edge
            // first and the host fills the space left below it.
            Controls.Add(Host);
            Controls.Add(EditorMenu);
            MainMenuStrip = EditorMenu;
        }

        /// <summary>
        /// Asks for an environment file and loads it into the editor.
        /// </summary>
        private void OpenClicked(object Sender, EventArgs E)
        {
            using (OpenFileDialog Dialog = new OpenFileDialog())
            {
                Dialog.Filter = EnvironmentFilter;
                // Passing this window as owner keeps the dialog modal to the editor, and the using
                // block disposes it on every path.
                if (Dialog.ShowDialog(this) == DialogResult.OK)
                {
                    EnvironmentLoader.LoadEnvironmentForEditor(Dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Asks for a file name and saves the edited environment to it.
        /// </summary>
        private void SaveClicked(object Sender, EventArgs E)
        {
            using (SaveFileDialog Dialog = new SaveFileDialog())
            {
                Dialog.Filter = EnvironmentFilter;
                if (Dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // This only runs on OK, so cancelling the dialog writes nothing.
                    EnvironmentLoader.SaveEnvironmentForEditor(Dialog.FileName);
                }
            }
        }
    }
}
