using System;
using System.Windows.Forms;

namespace AmazonWorkMailBackupWizard
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Form1 form = new Form1();
            // Mono tells a control's UI thread only once its handle exists, and raises Load
            // before that: made here, the licence check's worker sees InvokeRequired at load.
            IntPtr handle = form.Handle;
            Application.Run(form);
        }
    }
}
