/*
 * Collects a licence key from the user and writes it to a per-user registry value, leaving the
 * check to the next start. The caller sets ProductInfo and License before showing the form. Load
 * puts the title, version and licence status above the key box, and Activate stores the text as
 * typed and closes the form.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Runtime.Native;

namespace AmazonWorkMailBackupWizard
{
    public class ActivationForm : Form
    {
        public Product ProductInfo;
        public Lisense License;
        private Label infoLabel = new Label();
        private TextBox keyTextBox = new TextBox();
        private Button activateButton = new Button();

        public ActivationForm()
        {
            this.Text = "Activation";
            this.ClientSize = new System.Drawing.Size(360, 130);
            this.infoLabel.SetBounds(12, 12, 336, 50);
            this.keyTextBox.SetBounds(12, 68, 336, 20);
            this.activateButton.SetBounds(273, 97, 75, 23);
            this.activateButton.Text = "Activate";
            this.activateButton.Click += new EventHandler(this.OnActivateClick);
            this.AcceptButton = this.activateButton;
            this.Controls.AddRange(new Control[] { this.infoLabel, this.keyTextBox, this.activateButton });
            this.Load += new EventHandler(this.OnLoad);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Throws at Load if ProductInfo or License was not set.
            this.infoLabel.Text = ProductInfo.pd_title + " " + ProductInfo.pd_version + Environment.NewLine + "Licence: " + License.STATUS + Environment.NewLine + "Licence key (checked at the next start):";
        }

        private void OnActivateClick(object sender, EventArgs e)
        {
            // Stored where Form1.software_activation reads it.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(NativeLoader.ResolveEncryptedString(72)))
            {
                // The text is stored without any check, even when it is empty. CreateSubKey opens
                // the key, or creates it if it is missing.
                key.SetValue(NativeLoader.ResolveEncryptedString(178), this.keyTextBox.Text);
            }
            this.Close();
        }
    }
}
