/*
 * Shows the demo-mode notice for the product in pd. Buy hands the product's buy address to
 * Process.Start, and Continue closes the dialog with OK. pd must be set before the form loads.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace AmazonWorkMailBackupWizard
{
    public class EvaluationsDlg : Form
    {
        public Product pd;
        private Label infoLabel = new Label();
        private Button buyButton = new Button();
        private Button continueButton = new Button();

        public EvaluationsDlg()
        {
            this.Text = "Evaluation";
            this.ClientSize = new System.Drawing.Size(360, 120);
            this.infoLabel.SetBounds(12, 12, 336, 60);
            this.buyButton.SetBounds(192, 85, 75, 23);
            this.buyButton.Text = "Buy";
            this.buyButton.Click += new EventHandler(this.OnBuyClick);
            this.continueButton.SetBounds(273, 85, 75, 23);
            this.continueButton.Text = "Continue";
            // The OK result closes a modal dialog, and AcceptButton lets Enter do the same.
            this.continueButton.DialogResult = DialogResult.OK;
            this.AcceptButton = this.continueButton;
            this.Controls.AddRange(new Control[] { this.infoLabel, this.buyButton, this.continueButton });
            this.Load += new EventHandler(this.OnLoad);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            this.infoLabel.Text = pd.pd_title + " runs in demo mode until it is activated.";
        }

        private void OnBuyClick(object sender, EventArgs e)
        {
            // A null or empty buy address makes the click do nothing, so no process is started for
            // it.
            if (!string.IsNullOrEmpty(pd.pd_buyurl))
            {
                Process.Start(pd.pd_buyurl);
            }
        }
    }
}
