/*
 * Drives the running wizard through a Ui helper to check the licence path. An empty registry or a
 * stored key still starts in demo, activation writes the typed key to the registry value read back
 * here, and the About and Licence menus open their dialogs.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using Runtime.Native;
using Xunit;

namespace AmazonWorkMailBackupWizard.Tests
{
    public class LicenceTests
    {
        // The program starts with the evaluation dialog and the demo title.
        private static void StartsInDemo()
        {
            using (Ui ui = Ui.PastEvaluation())
            {
                Assert.Equal(ui.Text("strAmazonWorkMailBackupDemo"), ui.Do(() => ui.Form.Text));
            }
        }

        [Fact]
        public void EmptyRegistryStartsInDemoWithTheEvaluationDialog()
        {
            // Passing false lets the delete pass quietly when the key is missing, giving a start
            // with no stored key.
            Registry.CurrentUser.DeleteSubKeyTree(NativeLoader.ResolveEncryptedString(72), false);
            StartsInDemo();
        }

        [Fact]
        public void ActivationStoresTheKeyAndTheNextStartChecksIt()
        {
            using (Ui ui = Ui.PastEvaluation())
            {
                ui.Click("activateMenuItem");
                Form activation = ui.Dialog("ActivationForm");
                ui.Do(() => ((TextBox)Ui.Get(activation, "keyTextBox")).Text = "AAAA-BBBB-CCCC");
                ui.Do(() => { ((Button)Ui.Get(activation, "activateButton")).PerformClick(); return true; });
                // The form stops being modal once Close runs, so the registry value is in place
                // before the check below.
                Ui.WaitFor(() => !activation.Modal);
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(NativeLoader.ResolveEncryptedString(72)))
            {
                Assert.Equal("AAAA-BBBB-CCCC", key.GetValue(NativeLoader.ResolveEncryptedString(178)));
            }
            // A made-up key is stored, yet the next start must still be in demo, so storing a key
            // alone does not activate.
            StartsInDemo();
        }

        [Fact]
        public void MenusOpenTheirDialogs()
        {
            using (Ui ui = Ui.PastEvaluation())
            {
                ui.Click("aboutMenuItem");
                ui.Close(ui.Dialog("AboutBox"));
                ui.Click("licenceMenuItem");
                ui.Close(ui.Dialog("ActivationForm"));
            }
        }
    }
}
