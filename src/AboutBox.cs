/*
 * Shows the product title, version, licence plan and licence status in a small dialog, filled in
 * on Load from the pd and lc objects the caller sets beforehand.
 */
using System;
using System.Windows.Forms;

namespace AmazonWorkMailBackupWizard
{
    public class AboutBox : Form
    {
        public Product pd;
        public Lisense lc;
        private Label infoLabel = new Label();
        private Button okButton = new Button();

        public AboutBox()
        {
            this.Text = "About";
            this.ClientSize = new System.Drawing.Size(360, 150);
            this.infoLabel.SetBounds(12, 12, 336, 90);
            this.okButton.SetBounds(273, 115, 75, 23);
            this.okButton.Text = "OK";
            // Giving the button a DialogResult closes the dialog when it is shown modally, so no
            // click handler is needed.
            this.okButton.DialogResult = DialogResult.OK;
            this.AcceptButton = this.okButton;
            this.Controls.AddRange(new Control[] { this.infoLabel, this.okButton });
            this.Load += new EventHandler(this.OnLoad);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Both pd and lc must be set before the form is shown, or this line throws at Load.
            this.infoLabel.Text = pd.pd_title + " " + pd.pd_version + Environment.NewLine + "Plan: " + lc.Plan + Environment.NewLine + "Licence: " + lc.STATUS;
        }
    }
}
