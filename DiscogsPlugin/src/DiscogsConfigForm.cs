/*
 * Shows the five release-kind settings as check boxes, each started from its stored value, in a
 * fixed dialog with OK and Cancel. The form writes nothing by itself: closing it only sets
 * DialogResult, and the caller must call SaveSettings to copy the boxes into the user settings and
 * save them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DiscogsPlugin
{
    /// <summary>
    /// The plugin's settings: which kinds of release the track search lists.
    /// </summary>
    public class DiscogsConfigForm : Form
    {
        private CheckBox includeVinyl = new CheckBox();
        private CheckBox includeDVD = new CheckBox();
        private CheckBox includeMaxiSingle = new CheckBox();
        private CheckBox includePromo = new CheckBox();
        private CheckBox includeCassette = new CheckBox();

        public DiscogsConfigForm()
        {
            Text = "Discogs Plug-in Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(260, 200);

            // The boxes must be added before the buttons, because AddBox places each one by the
            // number of controls already on the form.
            AddBox(includeVinyl, "Include vinyl releases", Properties.Settings.Default.IncludeVinyl);
            AddBox(includeDVD, "Include DVD releases", Properties.Settings.Default.IncludeDVD);
            AddBox(includeMaxiSingle, "Include maxi-singles", Properties.Settings.Default.IncludeMaxiSingle);
            AddBox(includePromo, "Include promos", Properties.Settings.Default.IncludePromo);
            AddBox(includeCassette, "Include cassettes", Properties.Settings.Default.IncludeCassette);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            // Both buttons sit at y 160, below the last box, which AddBox puts at y 124.
            ok.Location = new Point(90, 160);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(172, 160);
            Controls.Add(ok);
            Controls.Add(cancel);
            // Enter presses OK and Esc presses Cancel, and each button's DialogResult closes the
            // dialog with that result.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void AddBox(CheckBox box, string text, bool value)
        {
            box.Text = text;
            box.Checked = value;
            box.AutoSize = true;
            // The row follows from the controls already added: the first box (count 0) gets y 12,
            // the fifth (count 4) gets 12 + 28 * 4 = 124.
            box.Location = new Point(16, 12 + 28 * (Controls.Count));
            Controls.Add(box);
        }

        /// <summary>
        /// Stores the boxes into the settings.
        /// </summary>
        public void SaveSettings()
        {
            Properties.Settings.Default.IncludeVinyl = includeVinyl.Checked;
            Properties.Settings.Default.IncludeDVD = includeDVD.Checked;
            Properties.Settings.Default.IncludeMaxiSingle = includeMaxiSingle.Checked;
            Properties.Settings.Default.IncludePromo = includePromo.Checked;
            Properties.Settings.Default.IncludeCassette = includeCassette.Checked;
            Properties.Settings.Default.Save();
        }
    }
}
