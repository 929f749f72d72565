/*
 * Example for the LcdWriterConfig controls: an IconComplete editing the Play icon of the settings
 * (Icon key), Save writing it back, and the session definitions listed in SessionSort order, the
 * highest priority first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LcdWriter.Shared;
using LcdWriterConfig;
using Microsoft.Win32;

public class ConfigExampleForm : Form
{
    private const string IconName = "Play";
    /// <summary>
    /// The icon bitmap and the session definitions both live under SessionTracker.BASE_KEY in
    /// HKEY_LOCAL_MACHINE; the Play bitmap is the value named Play inside the icon key.
    /// </summary>
    private const string IconKey = SessionTracker.BASE_KEY + "\\" + VacuumFluorescentDisplay.ICON_KEY;

    public readonly IconComplete IconEditor = new IconComplete { Location = new Point(10, 10), Title = IconName };
    public readonly ListBox Sessions = new ListBox { Location = new Point(90, 10), Size = new Size(200, 250) };
    private readonly Button save = new Button { Text = "Save", Location = new Point(5, 140), Width = 70 };

    public ConfigExampleForm()
    {
        Text = "LcdWriterConfig example";
        ClientSize = new Size(300, 270);
        Controls.AddRange(new Control[] { IconEditor, Sessions, save });

        // The bitmap is read once here; edits stay in IconEditor until Save writes Value back.
        using (RegistryKey icons = Registry.LocalMachine.OpenSubKey(IconKey))
            IconEditor.Value = (byte[])icons.GetValue(IconName);
        save.Click += delegate
        {
            // CreateSubKey opens the key or creates it, then the whole current bitmap overwrites
            // the stored value.
            using (RegistryKey icons = Registry.LocalMachine.CreateSubKey(IconKey))
                icons.SetValue(IconName, IconEditor.Value);
        };

        List<SessionSort> sessions = new List<SessionSort>();
        using (RegistryKey definitions = Registry.LocalMachine.OpenSubKey(SessionTracker.BASE_KEY + "\\" + SessionTracker.SESSION_KEY))
        {
            foreach (string name in definitions.GetSubKeyNames())
            {
                // Each subkey name is one session; Convert turns a missing Display into an empty
                // string and a missing Priority into 0.
                using (RegistryKey definition = definitions.OpenSubKey(name))
                    sessions.Add(new SessionSort(name, Convert.ToString(definition.GetValue("Display")), Convert.ToInt32(definition.GetValue("Priority"))));
            }
        }
        // SessionSort orders the highest Priority first, so the list box shows sessions in that
        // order.
        sessions.Sort();
        Sessions.Items.AddRange(sessions.ToArray());
    }

    /// <summary>
    /// Windows Forms expects its UI thread in a single-threaded apartment.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        Application.Run(new ConfigExampleForm());
    }
}
