/*
 * Pairs a mail store folder with its tree node and an item count.
 */
using System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;

namespace AmazonWorkMailBackupWizard
{
    public class UserMailBoxFolder
    {
        public Folder folder { get; set; }
        public TreeNode FolderNode { get; set; }
        public int ItemsCount { get; set; }
    }
}
