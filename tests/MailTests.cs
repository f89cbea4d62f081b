/*
 * Drives the wizard end to end against a local EWS server that xUnit creates once and shares
 * across this class's tests. Each test starts the program, signs in through the first page, and
 * reads results from the window's controls. Connected waits until the folder tree is built. Backup
 * then walks the remaining pages to a fresh temporary folder. Files lists .eml files by their
 * paths relative to a folder, so a backup can be compared with the server's store file by file.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AdvancedWizardControl.Wizard;
using Runtime.Native;
using Xunit;

namespace AmazonWorkMailBackupWizard.Tests
{
    public class MailTests : IClassFixture<EwsServer>
    {
        private const string User = "user@example.com";
        private readonly EwsServer server;

        public MailTests(EwsServer server)
        {
            this.server = server;
        }

        private void SignIn(Ui ui, string user, string password)
        {
            ui.Do(() => ui.Control<ComboBox>("serverComboBox").Text = "localhost:" + server.Port);
            ui.Do(() => ui.Control<TextBox>("usernameTextBox").Text = user);
            ui.Do(() => ui.Control<TextBox>("passwordTextBox").Text = password);
            // Click returns before Next runs, so callers must wait for a page or read a message
            // box afterwards.
            ui.Click("nextButton");
        }

        private int Page(Ui ui)
        {
            return ui.Do(() => ui.Control<AdvancedWizard>("wizard").CurrentPageIndex);
        }

        private Ui Connected()
        {
            Ui ui = Ui.PastEvaluation();
            SignIn(ui, User, "secret");
            // Both conditions are needed: tests index Nodes[0] right away, so the root node must
            // exist, not just the second page.
            Ui.WaitFor(() => Page(ui) == 1 && ui.Do(() => ui.Control<TreeView>("mailboxTree").Nodes.Count) == 1);
            return ui;
        }

        private static string Tree(TreeNodeCollection nodes)
        {
            // Each node becomes its text followed by its bracketed children, so a node "A" with
            // one child "B" gives "[A[B]]".
            return string.Concat(nodes.Cast<TreeNode>().Select(n => "[" + n.Text + Tree(n.Nodes) + "]"));
        }

        [Fact]
        public void ConnectBuildsTheFolderTreeAndNextNeedsACheckedNode()
        {
            using (Ui ui = Connected())
            {
                TreeView tree = ui.Control<TreeView>("mailboxTree");
                Assert.Equal("[user@example.com[Deleted Items][Inbox <span class=\"citems\">( 2 )</span>[Projects <span class=\"citems\">( 1 )</span>]][Sent Items <span class=\"citems\">( 1 )</span>]]", ui.Do(() => Tree(tree.Nodes)));
                // With the root unchecked and nothing else checked, Next must show a message and
                // leave the wizard on page 1.
                ui.Do(() => tree.Nodes[0].Checked = false);
                ui.Click("nextButton");
                Assert.Equal(NativeLoader.ResolveEncryptedString(12632), ui.Message());
                Assert.Equal(1, Page(ui));
            }
        }

        [Fact]
        public void SignInIsRefusedWithoutAUserNameOrWithAWrongPassword()
        {
            using (Ui ui = Ui.PastEvaluation())
            {
                SignIn(ui, "", "secret");
                Assert.Equal(ui.Text("strEnterAdmin"), ui.Message());
                // The field stays null because an empty user name is refused before any connection
                // is made.
                Assert.Null(Ui.Get(ui.Form, "exchangeService"));
                SignIn(ui, User, "wrong");
                Assert.Contains("The user name or password is incorrect.", ui.Message());
                Assert.Equal(0, Page(ui));
            }
        }

        private string Backup(Ui ui, bool cancel)
        {
            // Only the name is chosen here; the directory is created by the program, if it is
            // created at all.
            string target = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ui.Click("nextButton");
            Ui.WaitFor(() => Page(ui) == 2);
            ui.Do(() => ui.Control<RadioButton>("purchasedRadioButton").Checked = true);
            if (cancel)
            {
                // Clicks are queued in order on the window's thread, so cancel runs before the
                // following Next clicks.
                ui.Click("cancelButton");
            }
            ui.Click("nextButton");
            ui.Do(() => ui.Control<TextBox>("locationTextBox").Text = target);
            ui.Click("nextButton");
            Ui.WaitFor(() => ui.Do(() => ui.Control<Label>("keyLabel").Text) == "PURCHASED");
            Assert.Equal(target, ui.Do(() => ui.Control<Label>("backupPathLabel").Text));
            return target;
        }

        private static string[] Files(string folder)
        {
            // Substring keeps the leading separator, as in "/Inbox/Projects/1.eml". A missing
            // folder gives an empty array, so a backup that wrote nothing compares as empty.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.eml", SearchOption.AllDirectories).Select(f => f.Substring(folder.Length)).OrderBy(f => f).ToArray() : new string[0];
        }

        [Fact]
        public void BackupWritesEveryMessageOfACheckedMailbox()
        {
            using (Ui ui = Connected())
            {
                // Messages are written under a subfolder named after the user, mirroring the
                // store's layout.
                string target = Path.Combine(Backup(ui, false), User);
                string mailbox = Path.Combine(server.Store, User);
                Assert.Equal(Files(mailbox), Files(target));
                foreach (string file in Files(mailbox))
                {
                    Assert.Equal(File.ReadAllBytes(mailbox + file), File.ReadAllBytes(target + file));
                }
            }
        }

        [Fact]
        public void BackupWithTheRootUncheckedWritesOnlyTheCheckedFolders()
        {
            using (Ui ui = Connected())
            {
                ui.Do(() =>
                {
                    TreeNode root = ui.Control<TreeView>("mailboxTree").Nodes[0];
                    root.Checked = false;
                    return root.Nodes[1].Nodes[0].Checked = true;
                });
                string target = Backup(ui, false);
                Assert.Equal(new[] { "/Inbox/Projects/1.eml" }, Files(Path.Combine(target, User)));
            }
        }

        [Fact]
        public void CancelStopsTheBackup()
        {
            using (Ui ui = Connected())
            {
                Assert.Empty(Files(Backup(ui, true)));
            }
        }
    }
}
