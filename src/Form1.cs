/*
 * Runs a multi-page wizard that copies mailbox folders from an Exchange Web Services account into
 * per-folder .eml files on disk, while checking product activation and showing a live CPU reading.
 * The constructor resolves its string settings. It then starts a one-second timer whose callback
 * samples the CPU and pushes the value through updateControl, and it installs a certificate
 * callback. On load, a BackgroundWorker handles activation: software_activation reads product and
 * license XML from the current-user registry or downloads it. OnWizardPageChanging checks each
 * page before it may be left, and leaving the backup-path page starts RunBackup on another
 * BackgroundWorker, which sends its progress to the UI thread through UpdateControlCall.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using AdvancedWizardControl;
using AdvancedWizardControl.EventArguments;
using Aspose.Email.Clients.Imap;
using System.Threading;
using System.Management;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Xml.Linq;
using Microsoft.Win32;
using System.Net;
using System.Xml.XPath;
using MRG.Controls.UI;
using Microsoft.Exchange.WebServices.Data;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Resources;
using System.Configuration;
using Runtime.Native;

namespace AmazonWorkMailBackupWizard
{
    public partial class Form1 : Form
    {
        private string productName;
        private string oSWoSbip2d;
        private string activationStatus;
        private string licenseKey;
        /// <summary>
        /// Filled by software_activation from the decrypted license XML and handed to AboutBox by
        /// buy_btn_Click.
        /// </summary>
        private Lisense license;
        /// <summary>
        /// Filled from the product XML; pd_title is the caption of the wizard's message boxes, and
        /// pd_helpurl and pd_buyurl are opened by the help and buy handlers.
        /// </summary>
        private Product product;
        private string productId;
        /// <summary>
        /// Used as the subkey path under HKEY_CURRENT_USER that SaveLicenseData writes and
        /// software_activation reads.
        /// </summary>
        private string IO6ogLWlup;
        private string sourceServer;
        private string backupLocation;
        private string password;
        private List<UserMailBoxFolder> userMailBoxFolder;
        /// <summary>
        /// RunBackup walks this list; each entry supplies RootNode, username and a folderList in
        /// tree preorder.
        /// </summary>
        private List<UserMailBox> userMailBox;
        private List<char> delimiterChars;
        private string usertype;
        private string username;
        private string exchange_version;
        private string domain_name;
        private string foldername;
        private string errormessage;
        private List<string> MailBoxList;
        private ImapClient imapClient;
        private string imapServer;
        private string domain;
        private string loginPassword;
        private string backupFolderName;
        private string exportPath;
        private string mailboxFilterText;
        private string backupTarget;
        /// <summary>
        /// Root directory for RunBackup; OnWizardPageChanging refuses to leave the path page while
        /// this is null or empty.
        /// </summary>
        private string backupPath;
        private ResourceManager rmh = new ResourceManager("AmazonWorkMailBackupWizard.Strings", typeof(Form1).Assembly);
        /// <summary>
        /// RunBackup uses this service for FindItems and for loading each item's MIME content.
        /// </summary>
        private ExchangeService exchangeService;
        private bool connectingFlag;
        /// <summary>
        /// Once connecting_thread is true, this flag decides whether the connect page may be left.
        /// </summary>
        private bool mailboxesLoaded;
        /// <summary>
        /// RunBackup polls this between folders, between items and after each page of results.
        /// </summary>
        private bool isCancelRequested;
        /// <summary>
        /// Kept so that a second page change does not start another backup while this worker is
        /// still busy.
        /// </summary>
        private BackgroundWorker backupWorker;
        /// <summary>
        /// Points at UpdateControlCall, so a background thread can call it and the call re-invokes
        /// itself on the control's thread.
        /// </summary>
        private UpdateControlDelegate updateControl;
        /// <summary>
        /// Held in a field so the timer stays referenced; an unreferenced System.Threading.Timer
        /// can be collected and stop firing.
        /// </summary>
        private System.Threading.Timer cpuTimer;

        #region O365

        /// <summary>
        /// OnWizardPageChanging reads this flag; while it is false, trying to leave the connect
        /// page starts OnConnectClick instead of moving on.
        /// </summary>
        public bool connecting_thread
        {
            get { return connectingFlag; }
            set { connectingFlag = value; }
        }

        #endregion

        public Form1()
        {
            productName = NativeLoader.ResolveEncryptedString(9532);
            oSWoSbip2d = NativeLoader.ResolveEncryptedString(9542);
            activationStatus = NativeLoader.ResolveEncryptedString(9554);
            licenseKey = "";
            license = new Lisense();
            product = new Product();
            productId = NativeLoader.ResolveEncryptedString(0);
            IO6ogLWlup = NativeLoader.ResolveEncryptedString(72);
            sourceServer = "";
            backupLocation = "";
            password = "";
            userMailBoxFolder = new List<UserMailBoxFolder>();
            userMailBox = new List<UserMailBox>();
            delimiterChars = new List<char>();
            usertype = "";
            username = "";
            exchange_version = "";
            domain_name = "";
            foldername = "";
            errormessage = "";
            MailBoxList = new List<string>();
            imapClient = new Aspose.Email.Clients.Imap.ImapClient();
            imapServer = NativeLoader.ResolveEncryptedString(9566);
            domain = "";
            loginPassword = NativeLoader.ResolveEncryptedString(9578);
            backupFolderName = NativeLoader.ResolveEncryptedString(9588);
            exportPath = "";
            mailboxFilterText = "";
            backupTarget = "";

            // Controls must exist before the timer starts, because its first tick updates
            // cpuProgressBar and cpuLabel.
            this.InitializeComponent();

            // Assigned before StartCpuTimer because the timer's due time is zero, so its callback
            // can run at once and calls updateControl; a null delegate there would throw on the
            // timer thread.
            updateControl = new UpdateControlDelegate(UpdateControlCall);

            StartCpuTimer();

            // This setting is process-wide and enables TLS 1.0, 1.1 and 1.2 for the later
            // WebClient download and web service calls.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                      SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            Run();
        }

        public void Run()
        {
            // Adds to the process-wide ServicePointManager callback, so each Form1 that is
            // constructed adds one more handler.
            System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);
        }

        /// <summary>
        /// Accepts a server certificate only when SslPolicyErrors is None; a name mismatch, an
        /// untrusted chain or a missing certificate rejects the connection.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private void StartCpuTimer()
        {
            try
            {
                // Due time 0 and period 1000 ms, with callbacks on thread-pool threads; each
                // callback sleeps a second inside getCPUCOunter, so a new tick can start while the
                // previous one is still sampling.
                cpuTimer = new System.Threading.Timer(OnCpuTimerTick, null, 0, 1000);
            }

            catch (Exception)
            {
            }
        }

        private void OnCpuTimerTick(object o)
        {
            // This runs on a pool thread, so both updates go through updateControl; for example,
            // 37 sets the progress bar to 37 and sets the label to "37" plus a resolved suffix.
            int cpuUsage = getCPUCOunter();
            updateControl(this.cpuProgressBar, cpuUsage.ToString());
            updateControl(this.cpuLabel, cpuUsage.ToString() + NativeLoader.ResolveEncryptedString(9742));
        }

        //! FIRST VALIDA AND ACTIVATION OF PRODUCTS----------------------- 
        public bool software_activation()
        {
            //** CHECK HARDWARE 
            string serial = "";
            // A WMI query whose results are read by name below; the loop does not assign serial.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(NativeLoader.ResolveEncryptedString(202));

            foreach (ManagementObject share in searcher.Get())
            {
                share[NativeLoader.ResolveEncryptedString(264)].ToString();
            }
            string serial_rp = "";

            #region Check Serial

            // OpenSubKey returns null when the subkey does not exist yet, which selects the
            // download path below.
            string keyName = IO6ogLWlup;
            RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName);
            if (key == null)
            {
                if (serial == "")
                {
                    // The product XML is fetched from a resolved base address with productId
                    // appended.
                    string url = NativeLoader.ResolveEncryptedString(10070) + productId;
                    byte[] url_data = null;
                    try
                    {
                        using (WebClient client = new WebClient())
                        {
                            url_data = client.DownloadData(url);
                        }
                    }
                    catch
                    {
                        // server is not available or file does not exist
                    }
                    if (url_data != null)
                    {
                        // The bytes are decoded with an encoding chosen by a resolved name, and
                        // the result is persisted so later runs read it from the registry.
                        serial = Encoding.GetEncoding(NativeLoader.ResolveEncryptedString(472)).GetString(url_data);

                        //** SAVE SETTING to Registry
                        SaveLicenseData(serial);
                    }
                }
            }
            else
            {
                // now read key values
                String[] listvalues = key.GetValueNames();
                // Only two value names matter: one yields licenseKey, the encrypted license, and
                // the other yields serial, the product XML; other values are ignored, and a
                // missing product value leaves serial empty.
                foreach (String listvalue in listvalues)
                {
                    object value = key.GetValue(listvalue);

                    if (listvalue == NativeLoader.ResolveEncryptedString(178))
                    {
                        licenseKey = value.ToString();
                    }

                    if (listvalue == NativeLoader.ResolveEncryptedString(10192))
                    {
                        serial = value.ToString();
                    }
                }
            }

            if (string.IsNullOrEmpty(serial))
            {
                // The fallback product XML is built from fixed resolved pieces and saved, so the
                // next run finds it under the registry key.
                serial = NativeLoader.ResolveEncryptedString(10218);
                serial += NativeLoader.ResolveEncryptedString(10316);
                serial += NativeLoader.ResolveEncryptedString(10342);
                serial += NativeLoader.ResolveEncryptedString(10478);
                serial += NativeLoader.ResolveEncryptedString(10550);
                serial += NativeLoader.ResolveEncryptedString(10680);
                serial += NativeLoader.ResolveEncryptedString(10800);
                serial += NativeLoader.ResolveEncryptedString(10860);
                serial += NativeLoader.ResolveEncryptedString(11060);
                serial += NativeLoader.ResolveEncryptedString(11156);
                serial += NativeLoader.ResolveEncryptedString(11264);
                serial += NativeLoader.ResolveEncryptedString(11480);
                serial += NativeLoader.ResolveEncryptedString(11698);
                serial += NativeLoader.ResolveEncryptedString(11856);
                serial += NativeLoader.ResolveEncryptedString(12020);
                serial += NativeLoader.ResolveEncryptedString(12078);
                serial += NativeLoader.ResolveEncryptedString(12136);
                serial += NativeLoader.ResolveEncryptedString(12198);

                //Save TO Registry
                SaveLicenseData(serial);
            }

            //** TRY AND CATCH -  Start 
            try
            {
                serial_rp = licenseKey;

                // The license is decrypted and then decompressed; if either step throws, serial_rp
                // keeps the raw licenseKey, so an empty licenseKey ends at the final return false.
                serial_rp = DecompressPayload(DecryptText(serial_rp));
            }
            catch
            {

            }
            //** TRY AND CATCH -  End 

            if (!string.IsNullOrEmpty(serial))
            {
                //*** TRY AND CATCH - Start  
                try
                {
                    XDocument xmlDoc = XDocument.Parse(serial);
                    if (xmlDoc != null)
                    {
                        // XDocument.Elements yields only the root element, and only when its name
                        // matches, so this loop runs at most once.
                        foreach (XElement book in xmlDoc.Elements(NativeLoader.ResolveEncryptedString(12222)))
                        {
                            // A missing child element makes Element return null and .Value throw;
                            // the catch swallows it, so the product fields assigned before that
                            // point keep their new values.
                            product.pd_title = book.Element(NativeLoader.ResolveEncryptedString(12240)).Value.ToString();
                            product.pd_version = book.Element(NativeLoader.ResolveEncryptedString(12260)).Value.ToString();
                            product.pd_buyurl = book.Element(NativeLoader.ResolveEncryptedString(12284)).Value.ToString();
                            product.pd_sales = book.Element(NativeLoader.ResolveEncryptedString(12306)).Value.ToString();
                            product.pd_support = book.Element(NativeLoader.ResolveEncryptedString(12326)).Value.ToString();
                            product.pd_helpurl = book.Element(NativeLoader.ResolveEncryptedString(12350)).Value.ToString();
                            product.pd_support_url = book.Element(NativeLoader.ResolveEncryptedString(12374)).Value.ToString();
                            product.pd_about_url = book.Element(NativeLoader.ResolveEncryptedString(12406)).Value.ToString();
                            product.pd_contact_url = book.Element(NativeLoader.ResolveEncryptedString(12434)).Value.ToString();
                            product.pd_demo_url = book.Element(NativeLoader.ResolveEncryptedString(12466)).Value.ToString();
                        }
                    }
                }
                //*** TRY AND CATCH - End

                catch (Exception)
                {

                }
            }

            if (!string.IsNullOrEmpty(serial_rp))
            {
                try
                {
                    XDocument xmlDoc = XDocument.Parse(serial_rp);
                    if (xmlDoc != null)
                    {
                        // Here the matching children of the root are scanned, so with several
                        // license elements the last one overwrites the earlier values.
                        foreach (var element_1 in xmlDoc.Root.Elements(NativeLoader.ResolveEncryptedString(580)))
                        {
                            license.Product = element_1.Element(NativeLoader.ResolveEncryptedString(598)).Value.ToString();
                            license.Plan = element_1.Element(NativeLoader.ResolveEncryptedString(616)).Value.ToString();
                            license.email_id = element_1.Element(NativeLoader.ResolveEncryptedString(628)).Value.ToString();
                            license.machine_id = element_1.Element(NativeLoader.ResolveEncryptedString(648)).Value.ToString();
                            license.serial_no = element_1.Element(NativeLoader.ResolveEncryptedString(672)).Value.ToString();
                            license.start_date = element_1.Element(NativeLoader.ResolveEncryptedString(694)).Value.ToString();
                            license.expire_date = element_1.Element(NativeLoader.ResolveEncryptedString(718)).Value.ToString();
                            license.STATUS = element_1.Element(NativeLoader.ResolveEncryptedString(772)).Value.ToString();
                            license.signature = element_1.Element(NativeLoader.ResolveEncryptedString(744)).Value.ToString();
                            DateTime sDate;
                            DateTime eDate;

                            // An unparsable date throws into the catch only after every license
                            // field has been assigned.
                            sDate = DateTime.Parse(license.start_date);
                            eDate = DateTime.Parse(license.expire_date);
                        }
                    }
                }
                catch
                {

                }

                // This check runs even when parsing failed, so it compares whatever STATUS held
                // before; true is returned only for one resolved status value.
                if (license.STATUS == NativeLoader.ResolveEncryptedString(788))
                {
                    return true;
                }

                return false;
            }

            #endregion

            // Reached only when serial_rp is null or empty.
            return false;
        }

        private void SaveLicenseData(string serial)
        {
            string keyName = IO6ogLWlup;

            // CreateSubKey opens the subkey or creates it, and the product XML is written under
            // the same value name that software_activation reads back.
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyName);
            key.SetValue(NativeLoader.ResolveEncryptedString(10192), serial, RegistryValueKind.String);
        }

        private string ComputeMd5Hash(string str)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // Uses Encoding.Default, so non-ASCII input hashes to bytes that depend on that
            // encoding; each hash byte is then formatted with a resolved format string and
            // appended in order.
            byte[] hash = x.ComputeHash(System.Text.Encoding.Default.GetBytes(str));
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString(NativeLoader.ResolveEncryptedString(194)));
            }

            return sb.ToString();
        }

        static string DecompressPayload(string text)
        {
            // The payload layout is a four-byte length read with BitConverter (machine byte
            // order), followed by GZip data; a prefix of 42 gives a 42-byte output buffer.
            byte[] compressedBytes = Convert.FromBase64String(text);
            using (MemoryStream decompressedStream = new MemoryStream())
            {
                int i = BitConverter.ToInt32(compressedBytes, 0);

                decompressedStream.Write(compressedBytes, 4, compressedBytes.Length - 4);
                byte[] buffer = new byte[i];
                // Writing left the position at the end, so it is reset to the start for the
                // GZipStream to read from.
                decompressedStream.Position = 0;
                using (System.IO.Compression.GZipStream decompressionStream = new System.IO.Compression.GZipStream(decompressedStream, System.IO.Compression.CompressionMode.Decompress))
                {
                    decompressionStream.Read(buffer, 0, buffer.Length);
                }
                // The whole buffer is decoded as UTF-8, including any bytes the single Read left
                // unfilled.
                return Encoding.UTF8.GetString(buffer);
            }
        }
        //! FIRST VALIDA AND ACTIVATION OF PRODUCTS----------------------- 

        //!Crypt core ------------------
        static string EncryptText(string plainText)
        {
            // AES key and IV both come from one Rfc2898DeriveBytes over a resolved password and a
            // fixed ASCII salt; successive GetBytes calls continue the same derived stream, so the
            // key is the first 32 bytes and the IV is the next 16. DecryptText repeats the same
            // calls in the same order, which makes the two methods inverses.
            string key = NativeLoader.ResolveEncryptedString(1148);

            byte[] plainBytes = Encoding.Unicode.GetBytes(plainText);
            using (System.Security.Cryptography.Aes aesAlg = System.Security.Cryptography.Aes.Create())
            {
                System.Security.Cryptography.Rfc2898DeriveBytes rfcKey = new System.Security.Cryptography.Rfc2898DeriveBytes(key, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
                aesAlg.Key = rfcKey.GetBytes(32);
                aesAlg.IV = rfcKey.GetBytes(16);
                using (MemoryStream plainStream = new MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream encStream = new System.Security.Cryptography.CryptoStream(plainStream, aesAlg.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        encStream.Write(plainBytes, 0, plainBytes.Length);
                        // Closing the CryptoStream flushes the final padded block;
                        // MemoryStream.ToArray still works after the stream is closed.
                        encStream.Close();
                    }

                    plainText = Convert.ToBase64String(plainStream.ToArray());
                }
            }
            return plainText;
        }

        static string DecryptText(string cipherText)
        {
            string key = NativeLoader.ResolveEncryptedString(1148);
            // Before base64 decoding, every occurrence of one resolved substring is replaced by
            // another; EncryptText performs no matching step.
            cipherText = cipherText.Replace(NativeLoader.ResolveEncryptedString(1204), NativeLoader.ResolveEncryptedString(1210));
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (System.Security.Cryptography.Aes aesAlg = System.Security.Cryptography.Aes.Create())
            {
                System.Security.Cryptography.Rfc2898DeriveBytes rfcKey = new System.Security.Cryptography.Rfc2898DeriveBytes(key, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
                aesAlg.Key = rfcKey.GetBytes(32);
                aesAlg.IV = rfcKey.GetBytes(16);
                using (MemoryStream plainStream = new MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream decStream = new System.Security.Cryptography.CryptoStream(plainStream, aesAlg.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        decStream.Write(cipherBytes, 0, cipherBytes.Length);
                        decStream.Close();
                    }
                    // Plaintext is read back as UTF-16LE (Encoding.Unicode), the same encoding
                    // EncryptText uses.
                    cipherText = Encoding.Unicode.GetString(plainStream.ToArray());
                }
            }
            return cipherText;
        }

        private void OnFormShown(object sender, EventArgs e)
        {

        }

        private void OpenHelpPage(object sender, EventArgs e)
        {
            // Opens the help address with the shell's default handler, and only after
            // software_activation has filled a non-empty pd_helpurl.
            if (product != null)
            {
                if (!string.IsNullOrEmpty(product.pd_helpurl))
                {
                    System.Diagnostics.Process.Start(product.pd_helpurl);
                }
            }
        }

        private void buy_btn_Click(object sender, EventArgs e)
        {
            // Shows the about dialog modally, passing it the product and license objects that
            // software_activation filled.
            AboutBox frm = new AboutBox();
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.pd = product;
            frm.lc = license;
            frm.FormClosed +=
            new FormClosedEventHandler(OnFormClosedNoAction);

            frm.ShowDialog();
        }

        private void OpenBuyPage(object sender, EventArgs e)
        {
            // Any exception from starting the buy address is swallowed.
            try
            {
                if (product != null)
                {
                    if (!string.IsNullOrEmpty(product.pd_buyurl))
                    {
                        System.Diagnostics.Process.Start(product.pd_buyurl);
                    }
                }
            }
            catch
            {

            }
        }

        //!Crypt core ------------------

        //!SUPPORT FUCTION

        public int GetCheckedNodesCount(TreeNodeCollection nodes)
        {
            // Depth-first count of checked nodes at every depth; an unchecked root with two
            // checked children gives 2, and an empty collection gives 0.
            int count = 0;
            // Loops through the passed node count
            for (int i = 0; i < nodes.Count; i++)
            {
                TreeNode node = nodes[i];
                // Checks if the node is checked and if so add 1 to count
                if (node.Checked)
                {
                    count++;
                }
                // Check if there are sub-nodes, if so pass them along to check for any checked sub-nodes
                if (node.Nodes.Count > 0)
                {
                    count += GetCheckedNodesCount(node.Nodes);
                }
            }
            return count;
        }

        private void OnWizardPageChanging(object sender, WizardEventArgs e)
        {
            // The current page is identified by its Name, compared with resolved names; pages that
            // match none of them leave AllowPageChange as the event supplied it.
            string listPageName = this.wizard.WizardPages[e.CurrentPageIndex].Name;
            if (listPageName == NativeLoader.ResolveEncryptedString(6284))
            {

                // On the first attempt to leave the connect page, the tree is cleared, the
                // connection starts and the page stays; later attempts move on only once
                // mailboxesLoaded is true.
                if (!connecting_thread)
                {
                    mailboxTree.Nodes.Clear();

                    OnConnectClick(null, null);

                    e.AllowPageChange = false;
                    return;
                }

                if (mailboxesLoaded)
                {
                    nextButton.Enabled = true;

                    cancelButton.Enabled = true;
                    e.AllowPageChange = true;
                    return;
                }

                cancelButton.Enabled = false;
                MessageBox.Show(NativeLoader.ResolveEncryptedString(12492), product.pd_title);
                e.AllowPageChange = false;
                return;
            }


            if (listPageName == NativeLoader.ResolveEncryptedString(5576))
            {
                // Counts checked nodes at every depth, so a single checked subfolder is enough to
                // continue.
                if (GetCheckedNodesCount(mailboxTree.Nodes) == 0)
                {
                    MessageBox.Show(NativeLoader.ResolveEncryptedString(12632), product.pd_title);
                    e.AllowPageChange = false;
                    return;
                }
                else
                {
                    e.AllowPageChange = true;
                }
                return;
            }


            if (listPageName == NativeLoader.ResolveEncryptedString(4352))
            {
                e.AllowPageChange = true;
                return;
            }

            if (listPageName == NativeLoader.ResolveEncryptedString(7656))
            {
                // An empty path shows a message and blocks the move, and no worker is started.
                if (string.IsNullOrEmpty(backupPath))
                {
                    MessageBox.Show(NativeLoader.ResolveEncryptedString(12686), product.pd_title);
                    e.AllowPageChange = false;
                }
                else
                {
                    e.AllowPageChange = true;
                }

                // A backup still running is not started a second time.
                if (!string.IsNullOrEmpty(backupPath) && (backupWorker == null || !backupWorker.IsBusy))
                {
                    System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
                    worker.DoWork += new System.ComponentModel.DoWorkEventHandler(RunBackup);
                    worker.WorkerReportsProgress = true;
                    backupWorker = worker;
                    // RunBackup runs on a pool thread and reports progress through updateControl.
                    worker.RunWorkerAsync();
                }

            }
        }

        private void OnBrowseClick(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Only the text box is set; backupPath is not assigned here.
                    locationTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void RunBackup(object sender, DoWorkEventArgs e)
        {
            foreach (UserMailBox mailbox in userMailBox)
            {
                // The folder list is in tree preorder, so a folder's parent has its path already.
                Dictionary<TreeNode, string> paths = new Dictionary<TreeNode, string>();
                paths[mailbox.RootNode] = Path.Combine(backupPath, mailbox.username);
                foreach (UserMailBoxFolder folder in mailbox.folderList)
                {
                    string path = Path.Combine(paths[folder.FolderNode.Parent], folder.folder.DisplayName);
                    // The path is recorded before the skip check, so checked descendants of an
                    // unchecked folder still find their parent's path; after a cancel the loop
                    // only keeps recording paths.
                    paths[folder.FolderNode] = path;
                    // A folder is exported when it is checked or when its mailbox root is checked.
                    if (isCancelRequested || !(folder.FolderNode.Checked || mailbox.RootNode.Checked))
                    {
                        continue;
                    }
                    Directory.CreateDirectory(path);
                    // Pages of 100 items. Offset advances once per saved item, so it both names
                    // the files 1.eml, 2.eml and so on, and makes the next FindItems start after
                    // the last saved item: 100 files leave Offset at 100.
                    ItemView view = new ItemView(100);
                    FindItemsResults<Item> results;
                    do
                    {
                        results = exchangeService.FindItems(folder.folder.Id, view);
                        foreach (Item item in results.Items)
                        {
                            if (isCancelRequested)
                            {
                                break;
                            }
                            // Each item is loaded again with only its Id and MIME content, one
                            // request per item, and the raw MIME bytes are written as the .eml
                            // file.
                            item.Load(new PropertySet(BasePropertySet.IdOnly, ItemSchema.MimeContent));
                            view.Offset++;
                            File.WriteAllBytes(Path.Combine(path, view.Offset + ".eml"), item.MimeContent.Content);
                            updateControl(progressLabel, mailbox.username + " / " + folder.folder.DisplayName + ": " + view.Offset + " / " + folder.ItemsCount);
                        }
                    }
                    while (results.MoreAvailable && !isCancelRequested);
                }
            }
            // Both handlers run on the UI thread after the loops end, whether or not a cancel
            // stopped the export.
            Invoke(new MethodInvoker(ShowActivatedState));
            Invoke(new MethodInvoker(OpenDownloadAndAdvance));
        }

        //--SUPPORT FUCTION-WIZARD
        public void UpdateControlCall(System.Windows.Forms.Control targetControl, string targetValue)
        {
            // When called off the control's thread, the method re-invokes itself on that thread
            // through updateControl; exceptions from Invoke are swallowed.
            if (targetControl.InvokeRequired)
            {
                try
                {
                    targetControl.Invoke(updateControl, new object[] { targetControl, targetValue });
                }
                catch (Exception)
                {

                }
            }
            else
            {
                // Exact type match, so subclasses of Label or ProgressBar are not updated.
                if (targetControl.GetType() == typeof(Label)) { targetControl.Text = targetValue; }

                if (targetControl.GetType() == typeof(ProgressBar))
                {
                    ProgressBar progressBar = (ProgressBar)targetControl;
                    int number = Convert.ToInt32(targetValue);

                    // Out-of-range values are ignored; 150 on a bar with Maximum 100 leaves the
                    // bar unchanged.
                    if (number >= progressBar.Minimum && number <= progressBar.Maximum)
                    {

                        progressBar.Value = number;
                    }

                }
            }
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            // The activation check starts first so it runs while settings and the server list
            // load.
            StartActivationCheck();
            cancelButton.Enabled = false;
            nextButton.Enabled = true;

            LoadSettings();
            // FindString returns -1 when no entry matches, and SelectedIndex -1 leaves nothing
            // selected.
            int index = serverComboBox.FindString(NativeLoader.ResolveEncryptedString(6450));
            serverComboBox.SelectedIndex = index;
        }

        private void LoadSettings()
        {
            // The "servers" app setting is split on ';', one combo entry per piece; AppSettings
            // returns null for a missing key, and Split then throws.
            serverComboBox.Items.AddRange(ConfigurationManager.AppSettings["servers"].Split(';'));
        }

        private void StartActivationCheck()
        {
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(CheckActivationWorker);
            // CheckActivationWorker runs on a thread-pool thread.
            worker.RunWorkerAsync();
        }

        private void CheckActivationWorker(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Inside DoWork this is a background thread, so once the form's handle exists the
            // activation work is handed to UpdateActivationStatus on the UI thread; the branches
            // below run only when the method itself runs on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(UpdateActivationStatus));
            }
            else if (software_activation())
            {
                try
                {
                    activationStatus = NativeLoader.ResolveEncryptedString(9822);
                    this.Text = NativeLoader.ResolveEncryptedString(9834);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                try
                {
                    activationStatus = NativeLoader.ResolveEncryptedString(9554);
                    this.Text = NativeLoader.ResolveEncryptedString(9952);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }

            bool MailSend = true;
            if (MailSend)
            {
                // For the same reason the dialog step is handed to ShowEvaluationDialog on the UI
                // thread, and the method returns.
                if (this.InvokeRequired)
                {
                    Invoke(new MethodInvoker(ShowEvaluationDialog));
                    return;
                }

                // The evaluation dialog opens modally only while activationStatus still equals the
                // value set in the constructor, meaning activation did not succeed.
                if (activationStatus == NativeLoader.ResolveEncryptedString(9554))
                {
                    EvaluationsDlg frm = new EvaluationsDlg();
                    frm.Owner = this;
                    frm.pd = product;
                    frm.StartPosition = FormStartPosition.CenterParent;
                    frm.FormClosed +=
                        new FormClosedEventHandler(OnFormClosedIgnored);
                    frm.ShowDialog();
                }
            }
        }

        //-- CPU
        #region CPU Progress
        public int getCPUCOunter()
        {
            using (PerformanceCounter cpuCounter = new PerformanceCounter(NativeLoader.ResolveEncryptedString(9748), NativeLoader.ResolveEncryptedString(9770), NativeLoader.ResolveEncryptedString(9806)))
            {
                // The first NextValue of a rate counter returns 0, so the method samples, waits
                // one second and samples again; the result is truncated, so 37.8 becomes 37. A new
                // counter is created and disposed on each call.
                cpuCounter.NextValue();
                System.Threading.Thread.Sleep(1000);

                return (int)cpuCounter.NextValue();
            }
        }
        #endregion
    }
}
