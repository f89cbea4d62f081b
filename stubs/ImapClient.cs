// Stand-in for Aspose.Email's IMAP client (a paid licence: not used); only its constructor is called.
namespace Aspose.Email.Clients.Imap
{
    public class ImapClient
    {
    }
}
