using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using LcdWriter.SDK;

namespace SageLcdWriter
{
    public partial class EditProcessMap : Form
    {
        public ProcessKeyMap Map { get; private set; }

        public EditProcessMap(ProcessKeyMap map)
        {
            InitializeComponent();

            Map = map == null ? new ProcessKeyMap() : Copy(map);
            txtProcessName.Text = Map.ProcessName;
            chkTripleTap.Checked = Map.EnableTripleTap;
            foreach (RemoteKeys key in Enum.GetValues(typeof(RemoteKeys)))
                lbKeys.Items.Add(key);
        }

        private static ProcessKeyMap Copy(ProcessKeyMap map)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProcessKeyMap));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, map);
                stream.Position = 0;
                return (ProcessKeyMap)serializer.Deserialize(stream);
            }
        }

        private void lbKeys_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lbKeys.SelectedItem == null)
                return;
            RemoteKeys key = (RemoteKeys)lbKeys.SelectedItem;
            if (!Map.Actions.ContainsKey(key))
                Map.Actions[key] = new KeyAction();
            pgAction.SelectedObject = Map.Actions[key];
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Map.ProcessName = txtProcessName.Text.Trim();
            Map.EnableTripleTap = chkTripleTap.Checked;
        }
    }
}
