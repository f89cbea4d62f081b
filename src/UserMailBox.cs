/*
 * Ties one user's name to the root node of that mailbox's tree and to the folders found under it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace AmazonWorkMailBackupWizard
{
    public class UserMailBox
    {
        public string username { get; set; }
        public TreeNode RootNode { get; set; }
        public List<UserMailBoxFolder> folderList { get; set; }
    }
}
