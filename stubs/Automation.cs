// Stand-in for System.Management.Automation (remote PowerShell, a server that commands other
// machines): the called types only. Opening a remote runspace fails with a plain message.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;

namespace System.Management.Automation
{
    public class PSCredential
    {
        public PSCredential(string userName, SecureString password)
        {
        }
    }

    public class PSObject
    {
        public Dictionary<string, PSMemberInfo> Members = new Dictionary<string, PSMemberInfo>();
    }

    public class PSMemberInfo
    {
        public object Value;
    }
}

namespace System.Management.Automation.Runspaces
{
    public enum AuthenticationMechanism
    {
        Basic,
        Kerberos
    }

    public class WSManConnectionInfo
    {
        public WSManConnectionInfo(Uri uri, string shellUri, PSCredential credential)
        {
        }

        public AuthenticationMechanism AuthenticationMechanism;
        public bool SkipCACheck;
        public bool SkipCNCheck;
        public bool SkipRevocationCheck;
        public int MaximumConnectionRedirectionCount;
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(WSManConnectionInfo connectionInfo)
        {
            return new Runspace();
        }
    }

    public class Runspace : IDisposable
    {
        public void Open()
        {
            // Open always throws here, unlike the real remote runspace, which connects to the
            // endpoint in its connection info, so no command can run.
            throw new InvalidOperationException("Remote PowerShell is not available here.");
        }

        public Pipeline CreatePipeline()
        {
            return new Pipeline { Runspace = this };
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Pipeline : IDisposable
    {
        public Runspace Runspace;
        public List<Command> Commands = new List<Command>();

        public Collection<PSObject> Invoke()
        {
            // Invoke always throws as well, where the real pipeline runs its Commands.
            throw new InvalidOperationException("The runspace is not open.");
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Command
    {
        public Command(string command)
        {
        }

        public Dictionary<string, object> Parameters = new Dictionary<string, object>();
    }
}
