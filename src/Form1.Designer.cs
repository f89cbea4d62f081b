using System.Drawing;
using System.Windows.Forms;
using AdvancedWizardControl.Wizard;
using AdvancedWizardControl.WizardPages;
using Runtime.Native;

namespace AmazonWorkMailBackupWizard
{
    partial class Form1
    {
        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.fileMenu = new ToolStripMenuItem();
            this.exitMenuItem = new ToolStripMenuItem();
            this.helpMenu = new ToolStripMenuItem();
            this.helpMenuItem = new ToolStripMenuItem();
            this.buyMenuItem = new ToolStripMenuItem();
            this.activateMenuItem = new ToolStripMenuItem();
            this.licenceMenuItem = new ToolStripMenuItem();
            this.aboutMenuItem = new ToolStripMenuItem();
            this.wizard = new AdvancedWizard();
            this.connectPage = new AdvancedWizardPage();
            this.serverLabel = new Label();
            this.serverComboBox = new ComboBox();
            this.userLabel = new Label();
            this.usernameTextBox = new TextBox();
            this.passwordLabel = new Label();
            this.passwordTextBox = new TextBox();
            this.connectButton = new Button();
            this.connectionLabel = new Label();
            this.folderPage = new AdvancedWizardPage();
            this.mailboxTree = new TreeView();
            this.optionsPage = new AdvancedWizardPage();
            this.optionsGroupBox = new GroupBox();
            this.demoRadioButton = new RadioButton();
            this.purchasedRadioButton = new RadioButton();
            this.activatedRadioButton = new RadioButton();
            this.locationPage = new AdvancedWizardPage();
            this.locationLabel = new Label();
            this.locationTextBox = new TextBox();
            this.browseButton = new Button();
            this.progressPage = new AdvancedWizardPage();
            this.progressLabel = new Label();
            this.finishPage = new AdvancedWizardPage();
            this.backupPathLabel = new Label();
            this.keyLabel = new Label();
            this.statusLabel = new Label();
            this.cpuLabel = new Label();
            this.cpuProgressBar = new ProgressBar();
            this.helpLink = new LinkLabel();
            this.activateLink = new LinkLabel();
            this.buyButton = new Button();
            this.cancelButton = new Button();
            this.nextButton = new Button();
            //
            // menuStrip
            //
            this.fileMenu.Text = "File";
            this.fileMenu.DropDownItems.Add(this.exitMenuItem);
            this.exitMenuItem.Text = "Exit";
            this.exitMenuItem.Click += new System.EventHandler(this.OnExitClick);
            this.helpMenu.Text = "Help";
            this.helpMenu.DropDownItems.AddRange(new ToolStripItem[] { this.helpMenuItem, this.buyMenuItem, this.activateMenuItem, this.licenceMenuItem, this.aboutMenuItem });
            this.helpMenuItem.Text = "Help";
            this.helpMenuItem.Click += new System.EventHandler(this.OnHelpClick);
            this.buyMenuItem.Text = "Buy";
            this.buyMenuItem.Click += new System.EventHandler(this.OpenBuyPage);
            this.activateMenuItem.Text = "Activate";
            this.activateMenuItem.Click += new System.EventHandler(this.OnActivateClick);
            this.licenceMenuItem.Text = "Licence";
            this.licenceMenuItem.Click += new System.EventHandler(this.OnLicenseCheckClick);
            this.aboutMenuItem.Text = "About";
            this.aboutMenuItem.Click += new System.EventHandler(this.OnAboutClick);
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.fileMenu, this.helpMenu });
            this.menuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.OnToolStripItemClicked);
            //
            // connectPage
            //
            this.connectPage.Name = NativeLoader.ResolveEncryptedString(6284);
            this.serverLabel.Location = new Point(12, 20);
            this.serverLabel.Text = "Server";
            this.serverComboBox.Location = new Point(120, 17);
            this.serverComboBox.Size = new Size(300, 21);
            this.userLabel.Location = new Point(12, 50);
            this.userLabel.Text = "User name";
            this.usernameTextBox.Location = new Point(120, 47);
            this.usernameTextBox.Size = new Size(300, 20);
            this.passwordLabel.Location = new Point(12, 80);
            this.passwordLabel.Text = "Password";
            this.passwordTextBox.Location = new Point(120, 77);
            this.passwordTextBox.Size = new Size(300, 20);
            this.passwordTextBox.UseSystemPasswordChar = true;
            this.connectButton.Location = new Point(120, 110);
            this.connectButton.Size = new Size(100, 23);
            this.connectButton.Text = "Connect";
            this.connectButton.Click += new System.EventHandler(this.OnConnectClick);
            this.connectionLabel.Location = new Point(120, 145);
            this.connectionLabel.Size = new Size(400, 20);
            this.connectPage.Controls.AddRange(new Control[] { this.serverLabel, this.serverComboBox, this.userLabel, this.usernameTextBox, this.passwordLabel, this.passwordTextBox, this.connectButton, this.connectionLabel });
            //
            // folderPage
            //
            this.folderPage.Name = NativeLoader.ResolveEncryptedString(5576);
            this.mailboxTree.CheckBoxes = true;
            this.mailboxTree.Dock = DockStyle.Fill;
            this.folderPage.Controls.Add(this.mailboxTree);
            //
            // optionsPage
            //
            this.optionsPage.Name = NativeLoader.ResolveEncryptedString(4352);
            this.optionsGroupBox.Location = new Point(12, 12);
            this.optionsGroupBox.Size = new Size(300, 110);
            this.optionsGroupBox.Text = "Options";
            this.demoRadioButton.Location = new Point(12, 20);
            this.demoRadioButton.Text = "Demo";
            this.demoRadioButton.CheckedChanged += new System.EventHandler(this.SelectDemo);
            this.purchasedRadioButton.Location = new Point(12, 45);
            this.purchasedRadioButton.Text = "Purchased";
            this.purchasedRadioButton.CheckedChanged += new System.EventHandler(this.SelectPurchased);
            this.activatedRadioButton.Location = new Point(12, 70);
            this.activatedRadioButton.Text = "Activated";
            this.activatedRadioButton.CheckedChanged += new System.EventHandler(this.SelectActivated);
            this.optionsGroupBox.Controls.AddRange(new Control[] { this.demoRadioButton, this.purchasedRadioButton, this.activatedRadioButton });
            this.optionsPage.Controls.Add(this.optionsGroupBox);
            //
            // locationPage
            //
            this.locationPage.Name = NativeLoader.ResolveEncryptedString(7656);
            this.locationLabel.Location = new Point(12, 20);
            this.locationLabel.Text = "Location";
            this.locationTextBox.Location = new Point(120, 17);
            this.locationTextBox.Size = new Size(300, 20);
            this.locationTextBox.TextChanged += delegate { this.backupPath = this.locationTextBox.Text; };
            this.browseButton.Location = new Point(430, 16);
            this.browseButton.Size = new Size(90, 23);
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.OnBrowseClick);
            this.locationPage.Controls.AddRange(new Control[] { this.locationLabel, this.locationTextBox, this.browseButton });
            //
            // progressPage, finishPage
            //
            this.progressPage.Name = "progressPage";
            this.progressLabel.Location = new Point(12, 20);
            this.progressLabel.Size = new Size(520, 20);
            this.progressPage.Controls.Add(this.progressLabel);
            this.finishPage.Name = "finishPage";
            this.backupPathLabel.Location = new Point(12, 20);
            this.backupPathLabel.Size = new Size(520, 20);
            this.keyLabel.Location = new Point(12, 50);
            this.keyLabel.Size = new Size(520, 20);
            this.finishPage.Controls.AddRange(new Control[] { this.backupPathLabel, this.keyLabel });
            //
            // wizard
            //
            this.wizard.Location = new Point(0, 24);
            this.wizard.Size = new Size(560, 300);
            this.wizard.WizardPages.AddRange(new AdvancedWizardPage[] { this.connectPage, this.folderPage, this.optionsPage, this.locationPage, this.progressPage, this.finishPage });
            this.wizard.PageChanging += new System.EventHandler<AdvancedWizardControl.EventArguments.WizardEventArgs>(this.OnFolderSelectionPageChanging);
            this.wizard.PageChanging += new System.EventHandler<AdvancedWizardControl.EventArguments.WizardEventArgs>(this.OnWizardPageChanging);
            //
            // status, CPU meter, links and buttons
            //
            this.statusLabel.Location = new Point(12, 330);
            this.statusLabel.Size = new Size(536, 20);
            this.cpuLabel.Location = new Point(12, 360);
            this.cpuLabel.Size = new Size(60, 20);
            this.cpuProgressBar.Location = new Point(80, 360);
            this.cpuProgressBar.Size = new Size(150, 16);
            this.helpLink.Location = new Point(250, 360);
            this.helpLink.Size = new Size(50, 20);
            this.helpLink.Text = "Help";
            this.helpLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHelpLinkClick);
            this.activateLink.Location = new Point(310, 360);
            this.activateLink.Text = "Activate";
            this.activateLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnActivationLinkClick);
            this.buyButton.Location = new Point(12, 388);
            this.buyButton.Text = "Buy";
            this.buyButton.Click += new System.EventHandler(this.buy_btn_Click);
            this.cancelButton.Location = new Point(392, 388);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.OnCancelRequested);
            this.nextButton.Location = new Point(473, 388);
            this.nextButton.Text = "Next";
            this.nextButton.Click += delegate { this.wizard.ClickNext(); };
            //
            // Form1
            //
            this.ClientSize = new Size(560, 420);
            this.Controls.AddRange(new Control[] { this.wizard, this.statusLabel, this.cpuLabel, this.cpuProgressBar, this.helpLink, this.activateLink, this.buyButton, this.cancelButton, this.nextButton, this.menuStrip });
            this.MainMenuStrip = this.menuStrip;
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.Shown += new System.EventHandler(this.OnFormShown);
            this.HelpRequested += new HelpEventHandler(this.OpenHelpPage);
        }

        private MenuStrip menuStrip;
        private ToolStripMenuItem fileMenu;
        private ToolStripMenuItem exitMenuItem;
        private ToolStripMenuItem helpMenu;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripMenuItem buyMenuItem;
        private ToolStripMenuItem activateMenuItem;
        private ToolStripMenuItem licenceMenuItem;
        private ToolStripMenuItem aboutMenuItem;
        private AdvancedWizard wizard;
        private AdvancedWizardPage connectPage;
        private Label serverLabel;
        private ComboBox serverComboBox;
        private Label userLabel;
        private TextBox usernameTextBox;
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Button connectButton;
        private Label connectionLabel;
        private AdvancedWizardPage folderPage;
        private TreeView mailboxTree;
        private AdvancedWizardPage optionsPage;
        private GroupBox optionsGroupBox;
        private RadioButton demoRadioButton;
        private RadioButton purchasedRadioButton;
        private RadioButton activatedRadioButton;
        private AdvancedWizardPage locationPage;
        private Label locationLabel;
        private TextBox locationTextBox;
        private Button browseButton;
        private AdvancedWizardPage progressPage;
        private Label progressLabel;
        private AdvancedWizardPage finishPage;
        private Label backupPathLabel;
        private Label keyLabel;
        private Label statusLabel;
        private Label cpuLabel;
        private ProgressBar cpuProgressBar;
        private LinkLabel helpLink;
        private LinkLabel activateLink;
        private Button buyButton;
        private Button cancelButton;
        private Button nextButton;
    }
}
