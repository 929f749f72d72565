/*
 * Lists the saved key maps, one per .xml file in SageInfoForm.KeyFilePath, and opens them in an
 * EditProcessMap dialog to create, copy or edit them. Every button path ends in EditMap. EditMap
 * saves the dialog's map under its ProcessName only when the dialog returns OK with a non-empty
 * name. SaveMap then rebuilds the list, or on failure reports the error and reopens the dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LcdWriter.Shared;

namespace SageLcdWriter
{
    public partial class EditProcessMaps : Form
    {
        public EditProcessMaps()
        {
            InitializeComponent();
        }

        private void EditKeyMaps_Load(object sender, EventArgs e)
        {
            LoadMaps();
        }
        /// <summary>
        /// Clears the list and rebuilds it on every call, so a saved or overwritten file shows up
        /// once. The list box is sorted, so entries follow name order, not directory order. A read
        /// error is shown to the user and leaves the list empty.
        /// </summary>
        private void LoadMaps()
        {
            try
            {
                lbProcessMaps.Items.Clear();

                foreach (string file in Directory.GetFiles(SageInfoForm.KeyFilePath, "*.xml"))
                {
                    lbProcessMaps.Items.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }

        private void lbProcessMaps_DoubleClick(object sender, EventArgs e)
        {
            // The list box's Text is the selected entry, which is a file name with the .xml
            // dropped.
            ProcessKeyMap map = SageInfoForm.LoadKeyMap(this.lbProcessMaps.Text);
            if (map != null)
            {
                EditMap(map);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            EditMap(null);
        }
        private void btnCreateFrom_Click(object sender, EventArgs e)
        {
            ProcessKeyMap map = SageInfoForm.LoadKeyMap(this.lbProcessMaps.Text);
            if (map != null)
            {
                // Clearing the name means the copy is saved only after the user types a new name,
                // because EditMap skips saving when ProcessName is empty.
                map.ProcessName = string.Empty;
                EditMap(map);
            }
        }
        private void btnImportMPK_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// True when any one of the three modifier checks matches the key.
        /// </summary>
        private bool HasSpecialKey(Keys key)
        {
            bool control = HasControl(key);
            bool alt = HasAlt(key);
            bool shift = HasShift(key);

            if (control || alt || shift)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private bool HasControl(Keys key)
        {
            // Compares for equality, so a value that combines a modifier with another key, such as
            // Keys.Control | Keys.A, returns false.
            if (key == Keys.Control || key == Keys.ControlKey || key == Keys.LControlKey || key == Keys.RControlKey)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private bool HasShift(Keys key)
        {
            if (key == Keys.Shift || key == Keys.LShiftKey || key == Keys.RShiftKey)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private bool HasAlt(Keys key)
        {
            if (key == Keys.Alt || key == Keys.Menu || key == Keys.LMenu || key == Keys.RMenu)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void EditMap(ProcessKeyMap map)
        {
            using (EditProcessMap dlg = new EditProcessMap(map))
            {
                DialogResult result = dlg.ShowDialog();

                // Cancel, or OK with an empty name, discards the edits without writing a file.
                if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(dlg.Map.ProcessName))
                {
                    SaveMap(dlg.Map);
                }

                this.Focus();
            }
        }
        private void SaveMap(ProcessKeyMap map)
        {
            try
            {
                // The file name is the process name plus .xml, so saving a map under an existing
                // name replaces that file.
                BaseSettings.SerializeXml(Path.Combine(SageInfoForm.KeyFilePath, string.Format("{0}.xml", map.ProcessName)), map);
                LoadMaps();
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
                // Reopens the dialog with the unsaved map so the user can change it; each further
                // failure repeats the error and reopen cycle.
                EditMap(map);
            }
        }

        private void btnEditMap_Click(object sender, EventArgs e)
        {
            // Stops the shared double-click handler from running when nothing is selected.
            if (string.IsNullOrEmpty(lbProcessMaps.Text))
            {
                MessageBox.Show("Please select a map");
                return;
            }

            lbProcessMaps_DoubleClick(sender, e);
        }
    }
}
