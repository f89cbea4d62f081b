/*
 * Connects the backup wizard to an Amazon WorkMail server, finds which mailboxes the signed-in
 * account can reach, and fills the mailbox tree with each mailbox's folders. When Connect is
 * clicked, the typed domain and credentials are checked on a worker thread through an EWS folder
 * query, while the UI thread polls the shared connecting_thread and errormessage fields. On
 * success, a remote PowerShell Get-Mailbox call lists the mailboxes and sets usertype. A
 * BackgroundWorker then marshals back to the UI thread to build one tree node per mailbox, filling
 * its folders recursively through exchangeService. The remaining handlers cover licensing, help,
 * about and certificate checks.
 */
namespace AmazonWorkMailBackupWizard
{
    using AdvancedWizardControl.EventArguments;
    using AdvancedWizardControl.Wizard;
    using Aspose.Email.Clients.Imap;
    using Microsoft.Exchange.WebServices.Data;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Net.Security;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Handlers for choosing a licence state; each stores the localized label in productName,
        /// which ShowActivatedState later shows in upper case.
        /// </summary>
        private void SelectDemo(object sender, EventArgs e)
        {
            this.productName = this.rmh.GetString("strDemo");
        }

        private void SelectPurchased(object sender, EventArgs e)
        {
            this.productName = this.rmh.GetString("strPurchased");
        }

        private void SelectActivated(object sender, EventArgs e)
        {
            this.productName = this.rmh.GetString("strActivated");
        }

        /// <summary>
        /// Asks the directory to resolve the wildcard "*" and keeps the mailbox address of every
        /// result whose contact has an alias. A failure stores its message in errormessage and
        /// returns whatever was collected before it, possibly an empty list, sorted when non-empty.
        /// </summary>
        private List<string> ResolveMailboxAddresses(ExchangeService connection)
        {
            List<string> list = new List<string>();
            try
            {
                PropertySet propertySet = new PropertySet(BasePropertySet.FirstClassProperties);
                foreach (NameResolution resolution in connection.ResolveName("*", ResolveNameSearchLocation.DirectoryOnly, true, propertySet))
                {
                    if (resolution.Contact.Alias != null)
                    {
                        list.Add(resolution.Mailbox.Address);
                    }
                }
            }
            catch (Exception exception)
            {
                this.errormessage = exception.Message;
            }
            if (list.Count > 0)
            {
                list.Sort();
            }
            return list;
        }

        /// <summary>
        /// Runs Get-Mailbox in a remote PowerShell session and returns the sorted addresses, or an
        /// empty or partial list with errormessage set on failure. With wsadmin true it uses a
        /// fixed WorkMail endpoint, Basic authentication and UserPrincipalName; otherwise it uses
        /// the domain's /PowerShell/ endpoint, Kerberos and WindowsLiveID.
        /// </summary>
        private List<string> QueryMailboxesOverPowerShell(bool wsadmin, string domain, string password, string username)
        {
            List<string> list = new List<string>();
            Runspace rs = null;
            Pipeline pipeline = null;
            // Cleared first so callers can tell a failure of this call from an earlier one.
            this.errormessage = "";
            try
            {
                // Installs the process-wide callback that rejects any server certificate with
                // policy errors before the session opens.
                SetCertificateValidation();
                // PSCredential needs a SecureString, so the password is copied into one character
                // by character.
                SecureString securePassword = new SecureString();
                foreach (char ch in password)
                {
                    securePassword.AppendChar(ch);
                }
                PSCredential credential = new PSCredential(username, securePassword);
                WSManConnectionInfo connectionInfo = wsadmin ? new WSManConnectionInfo(new Uri("https://ews.mail.us-east-1.awsapps.com/"), "http://schemas.microsoft.com/powershell/Microsoft.Exchange", credential) : new WSManConnectionInfo(new Uri("https://" + domain + "/PowerShell/"), "http://schemas.microsoft.com/powershell/Microsoft.Exchange", credential);
                connectionInfo.AuthenticationMechanism = wsadmin ? AuthenticationMechanism.Basic : AuthenticationMechanism.Kerberos;
                connectionInfo.SkipCACheck = false;
                connectionInfo.SkipCNCheck = false;
                connectionInfo.SkipRevocationCheck = false;
                // The session follows at most four server redirects before failing.
                connectionInfo.MaximumConnectionRedirectionCount = 4;
                rs = RunspaceFactory.CreateRunspace(connectionInfo);
                rs.Open();
                Command command = new Command("Get-Mailbox");
                // Without ResultSize Unlimited the cmdlet returns only its default maximum number
                // of mailboxes.
                command.Parameters.Add("ResultSize", "Unlimited");
                pipeline = rs.CreatePipeline();
                pipeline.Commands.Add(command);
                foreach (PSObject mailbox in pipeline.Invoke())
                {
                    if(wsadmin)
                    {
                        // Value.ToString() throws if the property is missing or null, which lands
                        // in the catch with the list holding only the earlier mailboxes.
                        list.Add(mailbox.Members["UserPrincipalName"].Value.ToString());
                    }
                    else
                    { 
                        list.Add(mailbox.Members["WindowsLiveID"].Value.ToString());
                    }
                }
                if (list.Count > 0)
                {
                    list.Sort();
                }
                pipeline.Runspace.Close();
                pipeline.Runspace.Dispose();
                pipeline.Stop();
                pipeline.Dispose();
            }
            catch (Exception exception)
            {
                this.errormessage = exception.Message;
            }
            finally
            {
                // A failed query still ends the remote session.
                if (pipeline != null)
                {
                    pipeline.Dispose();
                }
                if (rs != null)
                {
                    rs.Dispose();
                }
            }
            return list;
        }

        /// <summary>
        /// Checks the server, username and password fields in that order, stopping at the first
        /// empty one. It then blocks, pumping messages, until the EWS check finishes. On success it
        /// lists mailboxes and loads them on a BackgroundWorker; otherwise it shows errormessage.
        /// </summary>
        private void OnConnectClick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.serverComboBox.Text))
            {
                MessageBox.Show(this.rmh.GetString("strEnterDomainName"), this.product.pd_title);
                this.serverComboBox.Focus();
            }
            else if (string.IsNullOrEmpty(this.usernameTextBox.Text))
            {
                MessageBox.Show(this.rmh.GetString("strEnterAdmin"), this.product.pd_title);
                this.usernameTextBox.Focus();
            }
            else if (string.IsNullOrEmpty(this.passwordTextBox.Text))
            {
                MessageBox.Show(this.rmh.GetString("strEnterPassword"), this.product.pd_title);
                this.passwordTextBox.Focus();
            }
            else
            {
                base.Cursor = Cursors.WaitCursor;
                this.connectionLabel.Text = this.rmh.GetString("strTestingConnection");
                this.ConnectAndWait(this.usernameTextBox.Text, this.passwordTextBox.Text, this.serverComboBox.Text);
                base.Cursor = Cursors.Default;
                // connecting_thread holds the result of connect_ews, not whether a thread is
                // running.
                if (this.connecting_thread)
                {
                    // The PowerShell query always uses the fixed endpoint here, so the domain
                    // argument is unused on this path.
                    this.MailBoxList = this.QueryMailboxesOverPowerShell(true, "", this.passwordTextBox.Text, this.usernameTextBox.Text);
                    // Zero or one mailbox means a single-user account; two or more means an admin,
                    // e.g. three addresses set usertype to "admin".
                    if (this.MailBoxList.Count <= 1)
                    {
                        this.usertype = "user";
                        if (this.MailBoxList.Count == 0)
                        {
                            // If the query found nothing, perhaps because it failed, the typed
                            // username is treated as the only mailbox so the tree still has one
                            // entry.
                            this.MailBoxList.Add(this.usernameTextBox.Text);
                        }
                    }
                    else
                    {
                        this.usertype = "admin";
                    }
                    this.connectionLabel.Text = this.rmh.GetString("strReadingMailBoxInformation");
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += new DoWorkEventHandler(this.LoadMailboxesInBackground);
                    worker.RunWorkerAsync();
                }
                else
                {
                    this.connectionLabel.Text = "";
                    MessageBox.Show(this.rmh.GetString("strEWSConnectionError") + this.errormessage + this.rmh.GetString("strPleaseCheckInformation"), this.product.pd_title);
                }
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread, so InvokeRequired is normally true and all the
        /// work, including the EWS folder calls, runs on the UI thread through Invoke. Both
        /// branches do the same steps: advance the wizard, then add one checked, expanded root node
        /// per address in MailBoxList.
        /// </summary>
        private void LoadMailboxesInBackground(object sender, DoWorkEventArgs e)
        {
            if (this.nextButton.InvokeRequired)
            {
                this.nextButton.Invoke(new MethodInvoker(delegate
                {
                    this.mailboxesLoaded = true;
                    this.wizard.ClickNext();
                    foreach (string address in this.MailBoxList)
                    {
                        UserMailBox item = new UserMailBox
                        {
                            username = address
                        };
                        // LoadFolderTree appends to this shared list, so it is replaced before
                        // each mailbox and captured into item afterwards; reordering these lines
                        // would mix folders of different mailboxes.
                        this.userMailBoxFolder = new List<UserMailBoxFolder>();
                        TreeNode node = this.mailboxTree.Nodes.Add(address, address, 15, 15);
                        item.RootNode = node;
                        // The folder id names the mailbox address, so each mailbox's tree comes
                        // from that mailbox's own root rather than the signed-in user's.
                        FolderId folderId = new FolderId(WellKnownFolderName.MsgFolderRoot, address);
                        this.LoadFolderTree(node, folderId);
                        item.folderList = this.userMailBoxFolder;
                        this.userMailBox.Add(item);
                        node.ExpandAll();
                        node.Checked = true;
                        this.mailboxTree.SelectedNode = node;
                    }
                    this.statusLabel.Text = "";
                }));
            }
            else
            {
                this.mailboxesLoaded = true;
                this.wizard.ClickNext();
                foreach (string address in this.MailBoxList)
                {
                    UserMailBox item = new UserMailBox
                    {
                        username = address
                    };
                    this.userMailBoxFolder = new List<UserMailBoxFolder>();
                    TreeNode node = this.mailboxTree.Nodes.Add(address, address, 15, 15);
                    item.RootNode = node;
                    FolderId folderId = new FolderId(WellKnownFolderName.MsgFolderRoot, address);
                    this.LoadFolderTree(node, folderId);
                    item.folderList = this.userMailBoxFolder;
                    this.userMailBox.Add(item);
                    node.ExpandAll();
                    node.Checked = true;
                    this.mailboxTree.SelectedNode = node;
                }
                this.statusLabel.Text = "";
            }
        }

        /// <summary>
        /// Depth-first walk: each child folder of folder_Id becomes a node under tn and a
        /// UserMailBoxFolder entry, then the walk recurses into it. A failure on one child is
        /// swallowed so its siblings still load; a failure listing folder_Id itself stops that
        /// level and records an access-denied message in errormessage.
        /// </summary>
        private void LoadFolderTree(TreeNode tn, FolderId folder_Id)
        {
            try
            {
                this.mailboxTree.ExpandAll();
                this.mailboxTree.Refresh();
                // int.MaxValue as page size asks for all child folders in one call instead of
                // paging.
                FindFoldersResults results = this.exchangeService.FindFolders(folder_Id, new FolderView(int.MaxValue));
                foreach (Microsoft.Exchange.WebServices.Data.Folder folder in results)
                    try
                    {
                        int totalCount = folder.TotalCount;
                        UserMailBoxFolder item = new UserMailBoxFolder
                        {
                            folder = folder
                        };
                        string text = "";
                        if (totalCount != 0)
                        {
                            // A non-empty folder's label carries its count in markup, e.g. "Inbox"
                            // with 12 items becomes "Inbox <span class=\"citems\">( 12 )</span>";
                            // empty folders show only the name.
                            text = folder.DisplayName + " <span class=\"citems\">( " + totalCount + " )</span>";
                        }
                        else
                        {
                            text = folder.DisplayName;
                        }
                        int iconIndex = this.geticontype(text, folder.FolderClass);
                        TreeNode node = tn.Nodes.Add(text, text, iconIndex, iconIndex);
                        item.FolderNode = node;
                        item.ItemsCount = totalCount;
                        this.userMailBoxFolder.Add(item);
                        // The status label shows the folder being loaded; it is cleared once every
                        // mailbox is done.
                        this.statusLabel.Text = this.rmh.GetString("strLoadingMailboxFolders") + folder.DisplayName;
                        this.LoadFolderTree(node, folder.Id);
                    }
                    catch
                    {
                    }
            }
            catch (Exception exception)
            {
                this.errormessage = this.rmh.GetString("strMailBoxFolders") + folder_Id.FolderName.ToString() + this.rmh.GetString("strAcessDenied") + exception.Message;
            }
        }

        /// <summary>
        /// Maps an EWS folder class to an image index in the tree's image list; text is not used.
        /// Classes other than the four listed, including null, fall to the default.
        /// </summary>
        private int geticontype(string text, string folderClass)
        {
            // 15 is the mailbox root; mail folders take 0.
            switch (folderClass)
            {
                case "IPF.Appointment":
                    return 1;
                case "IPF.Contact":
                    return 2;
                case "IPF.Task":
                    return 3;
                case "IPF.StickyNote":
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Stores the arguments in fields for the worker thread, starts ConnectInBackground, then
        /// keeps the UI responsive with DoEvents every 100 ms. The wait ends when connecting_thread
        /// becomes true or errormessage becomes non-empty, so both must be reset first or a value
        /// from the last attempt would end it at once.
        /// </summary>
        private void ConnectAndWait(string username, string password, string domain)
        {
            this.username = username;
            this.password = password;
            this.domain = domain;
            this.connecting_thread = false;
            this.errormessage = "";
            Thread thread = new Thread(new ThreadStart(this.ConnectInBackground));
            thread.Start();
            while (!this.connecting_thread)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(100);
                if (!string.IsNullOrEmpty(this.errormessage))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Thread entry point; the connection result is written into connecting_thread, which
        /// ConnectAndWait polls.
        /// </summary>
        private void ConnectInBackground()
        {
            try
            {
                this.imapClient = null;
                this.connecting_thread = connect_ews(this.username, this.password, this.domain);
            }
            catch
            {
            }
        }

        private bool connect_ews(string username, string password, string domain)
        {
            this.connecting_thread = false;
            try
            {
                if (this.connectButton.InvokeRequired)
                {
                    this.connectButton.Invoke(new MethodInvoker(delegate
                    {
                        this.statusLabel.Text = this.rmh.GetString("strConnectingToAmazonWorkMail");
                    }));
                }
                else
                {
                    this.statusLabel.Text = this.rmh.GetString("strConnectingToAmazonWorkMail");
                }
                // The rest of the file uses this shared exchangeService for every folder query, so
                // a failed later attempt replaces the client from an earlier success.
                this.exchangeService = new ExchangeService(ExchangeVersion.Exchange2007_SP1);
                this.exchangeService.UseDefaultCredentials = false;
                this.exchangeService.Credentials = new WebCredentials(username, password);
                this.exchangeService.Url = new Uri("https://" + domain + "/EWS/exchange.asmx");
                Mailbox mailboxToImpersonate = new Mailbox(username);
                try
                {
                    FolderView view = new FolderView(int.MaxValue);
                    this.exchangeService.FindFolders(WellKnownFolderName.MsgFolderRoot, view);
                    this.connecting_thread = true;
                    if (this.connectButton.InvokeRequired)
                    {
                        this.connectButton.Invoke(new MethodInvoker(delegate
                        {
                            this.statusLabel.Text = this.rmh.GetString("strConnectionSuccessful");
                        }));
                    }
                    else
                    {
                        this.statusLabel.Text = this.rmh.GetString("strConnectionSuccessful");
                    }
                }
                catch (Exception exception)
                {
                    this.errormessage = exception.Message;
                    this.connecting_thread = false;
                }
            }
            catch (Exception exception)
            {
                if (this.connectButton.InvokeRequired)
                {
                    this.connectButton.Invoke(new MethodInvoker(delegate
                    {
                        this.errormessage = exception.Message;
                        // The error message is written inside the Invoke delegate, so the polling
                        // loop sees it only after the UI thread runs that delegate during
                        // DoEvents.
                        this.statusLabel.Text = this.rmh.GetString("mbmsg") + exception.Message;
                    }));
                }
                else
                {
                    this.errormessage = exception.Message;
                    this.statusLabel.Text = this.rmh.GetString("mbmsg") + exception.Message;
                }
                this.connecting_thread = false;
            }
            return this.connecting_thread;
        }

        private void OnCancelRequested(object sender, EventArgs e)
        {
            this.isCancelRequested = true;
        }

        private void OnToolStripItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        private void OnActivateClick(object sender, EventArgs e)
        {
            ActivationForm form = new ActivationForm();
            form.StartPosition = FormStartPosition.CenterParent;
            form.ProductInfo = this.product;
            form.License = this.license;
            form.FormClosed += new FormClosedEventHandler(OnActivationFormClosed);
            form.ShowDialog();
        }

        private void OnExitClick(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void OnAboutClick(object sender, EventArgs e)
        {
            AboutBox box = new AboutBox();
            box.StartPosition = FormStartPosition.CenterParent;
            box.pd = this.product;
            box.lc = this.license;
            box.FormClosed += new FormClosedEventHandler(OnAboutFormClosed);
            box.ShowDialog();
        }

        /// <summary>
        /// When the wizard is on the page named npg_folder_selection, re-enables the options and
        /// resets the connection and loaded flags before leaving it, so the next Connect starts
        /// from a false state.
        /// </summary>
        private void OnFolderSelectionPageChanging(object sender, WizardEventArgs e)
        {
            if (this.wizard.WizardPages[e.CurrentPageIndex].Name == "npg_folder_selection")
            {
                this.cancelButton.Enabled = false;
                this.optionsGroupBox.Enabled = true;
                this.connecting_thread = false;
                this.mailboxesLoaded = false;
                e.AllowPageChange = true;
            }
        }

        /// <summary>
        /// Opens the product's help address through the shell when one is set; any error while
        /// launching is ignored.
        /// </summary>
        private void OnHelpClick(object sender, EventArgs e)
        {
            try
            {
                if (this.product != null && !string.IsNullOrEmpty(this.product.pd_helpurl))
                {
                    Process.Start(this.product.pd_helpurl);
                }
            }
            catch
            {
            }
        }

        private void OnHelpLinkClick(object sender, EventArgs e)
        {
            this.OnHelpClick(sender, e);
        }

        /// <summary>
        /// Both links lead to OnActivateClick, which opens the modal activation dialog.
        /// </summary>
        private void OnLicenseCheckClick(object sender, EventArgs e)
        {
            this.OnActivationLinkClick(null, null);
        }

        private void OnActivationLinkClick(object sender, EventArgs e)
        {
            this.OnActivateClick(sender, e);
        }

        /// <summary>
        /// Sets activationStatus and the window title from software_activation: "strPurchased" when
        /// it returns true, "strDemo" otherwise. A resource lookup failure is shown in a message
        /// box.
        /// </summary>
        private void UpdateActivationStatus()
        {
            if (this.software_activation())
            {
                try
                {
                    this.activationStatus = this.rmh.GetString("strPurchased");
                    this.Text = this.rmh.GetString("strAmazonWorkMailBackupActivated");
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                }
            }
            else
            {
                try
                {
                    this.activationStatus = this.rmh.GetString("strDemo");
                    this.Text = this.rmh.GetString("strAmazonWorkMailBackupDemo");
                }
                catch (Exception exception2)
                {
                    MessageBox.Show(exception2.Message);
                }
            }
        }

        private void ShowEvaluationDialog()
        {
            // Compares with the same localized resource string stored by UpdateActivationStatus,
            // so that must run first for the evaluation dialog to appear.
            if (this.activationStatus == this.rmh.GetString("strDemo"))
            {
                EvaluationsDlg dlg = new EvaluationsDlg();
                dlg.Owner = this;
                dlg.pd = this.product;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.FormClosed += new FormClosedEventHandler(OnEvaluationsFormClosed);
                dlg.ShowDialog();
            }
        }

        private static void OnFormClosedIgnored(object sender, FormClosedEventArgs e)
        {
        }

        private static void OnEvaluationsFormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private static void OnFormClosedNoAction(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// productName must already be set, e.g. by one of the Select handlers, or ToUpper throws.
        /// </summary>
        private void ShowActivatedState()
        {
            this.cancelButton.Enabled = false;
            this.nextButton.Enabled = false;
            this.backupPathLabel.Text = this.backupPath;
            this.keyLabel.Text = this.productName.ToUpper();
        }

        /// <summary>
        /// Opens backupPath through the shell, then moves the wizard to the next page and
        /// re-enables Next for activation.
        /// </summary>
        private void OpenDownloadAndAdvance()
        {
            Process.Start(this.backupPath);
            this.wizard.ClickNext();
            this.nextButton.Text = this.rmh.GetString("strNext");
            this.progressLabel.Text = this.rmh.GetString("strActivate");
            this.nextButton.Enabled = true;
            this.cancelButton.Enabled = false;
        }

        /// <summary>
        /// Accepts a server certificate only when the chain and name checks reported no errors.
        /// </summary>
        private static bool AcceptValidCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// ServicePointManager is process-wide, so this callback also applies to every later HTTPS
        /// connection in the process, including the EWS calls.
        /// </summary>
        private void SetCertificateValidation()
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback = AcceptValidCertificate;
        }

        /// <summary>
        /// BeginTreeUpdate and EndTreeUpdate must be called in pairs around bulk node changes, or
        /// the tree stops redrawing.
        /// </summary>
        private void BeginTreeUpdate()
        {
            this.mailboxTree.BeginUpdate();
        }

        private void EndTreeUpdate()
        {
            this.mailboxTree.EndUpdate();
        }

        private static void OnActivationFormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private static void OnAboutFormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Signature for setting a string value on a control, for marshalling onto the UI thread
        /// through Invoke.
        /// </summary>
        private delegate void UpdateControlDelegate(Control target, string value);
    }
}
