// Stand-in for AdvancedWizardControl (not served): a panel that shows one page at a time and
// asks its PageChanging handlers before Next moves on.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AdvancedWizardControl.EventArguments;
using AdvancedWizardControl.WizardPages;

namespace AdvancedWizardControl.EventArguments
{
    public class WizardEventArgs : EventArgs
    {
        public int CurrentPageIndex;
        public bool AllowPageChange = true;
    }
}

namespace AdvancedWizardControl.WizardPages
{
    public class AdvancedWizardPage : Panel
    {
    }
}

namespace AdvancedWizardControl.Wizard
{
    public class AdvancedWizard : Panel
    {
        public List<AdvancedWizardPage> WizardPages = new List<AdvancedWizardPage>();
        public int CurrentPageIndex;
        public event EventHandler<WizardEventArgs> PageChanging;

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            foreach (AdvancedWizardPage page in WizardPages)
            {
                page.Dock = DockStyle.Fill;
                Controls.Add(page);
            }
            ShowPage(0);
        }

        public void ClickNext()
        {
            WizardEventArgs e = new WizardEventArgs { CurrentPageIndex = CurrentPageIndex };
            if (PageChanging != null)
            {
                PageChanging(this, e);
            }
            if (e.AllowPageChange && CurrentPageIndex + 1 < WizardPages.Count)
            {
                ShowPage(CurrentPageIndex + 1);
            }
        }

        private void ShowPage(int index)
        {
            CurrentPageIndex = index;
            for (int i = 0; i < WizardPages.Count; i++)
            {
                WizardPages[i].Visible = i == index;
            }
        }
    }
}
