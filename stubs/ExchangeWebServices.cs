// Stand-in for Microsoft.Exchange.WebServices.Data (not served): the members the wizard calls.
// ExchangeService sends its requests over HTTPS, with Basic credentials, to its Url, where
// stubs/ews_server.py answers: op=folders (id, class, count, name a line), op=items (the total,
// then one id a line), op=mime (the message) and op=names (one address a line).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion
    {
        Exchange2007_SP1
    }

    public enum WellKnownFolderName
    {
        MsgFolderRoot
    }

    public enum BasePropertySet
    {
        IdOnly,
        FirstClassProperties
    }

    public enum ResolveNameSearchLocation
    {
        DirectoryOnly
    }

    public class WebCredentials : NetworkCredential
    {
        public WebCredentials(string username, string password) : base(username, password)
        {
        }
    }

    public class Mailbox
    {
        public Mailbox(string address)
        {
            Address = address;
        }

        public string Address;
    }

    public class Contact
    {
        public string Alias;
    }

    public class NameResolution
    {
        public Contact Contact;
        public Mailbox Mailbox;
    }

    public class FolderId
    {
        // The store's own id; empty names the signed-in user's root.
        internal string UniqueId;

        internal FolderId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public FolderId(WellKnownFolderName folderName, string mailbox) : this(mailbox)
        {
            FolderName = folderName;
        }

        public WellKnownFolderName? FolderName;
    }

    public class FolderView
    {
        /// <summary>
        /// The page size is ignored, so FindFolders returns every folder the server lists, while
        /// the real FolderView caps one call at that many.
        /// </summary>
        public FolderView(int pageSize)
        {
        }
    }

    public class ItemView
    {
        public ItemView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize;
        public int Offset;
    }

    public class PropertyDefinition
    {
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition MimeContent = new PropertyDefinition();
    }

    public class PropertySet
    {
        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinition[] additionalProperties)
        {
        }
    }

    public class MimeContent
    {
        public byte[] Content;
    }

    public class Folder
    {
        public FolderId Id;
        public string FolderClass;
        public int TotalCount;
        public string DisplayName;
    }

    public class FindFoldersResults : List<Folder>
    {
    }

    public class FindItemsResults<T>
    {
        public Collection<T> Items = new Collection<T>();
        public bool MoreAvailable;
    }

    public class Item
    {
        internal ExchangeService Service;
        internal string UniqueId;
        public MimeContent MimeContent;

        public void Load(PropertySet propertySet)
        {
            // The property set is ignored and the whole MIME body is fetched in one plain request,
            // unlike the real Load, which asks only for the listed properties.
            MimeContent = new MimeContent { Content = Service.Send("op=mime&id=" + Uri.EscapeDataString(UniqueId)) };
        }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
        }

        public bool UseDefaultCredentials;
        public WebCredentials Credentials;
        public Uri Url;

        public FindFoldersResults FindFolders(WellKnownFolderName parentFolderName, FolderView view)
        {
            return FindFolders(new FolderId(parentFolderName, ""), view);
        }

        public FindFoldersResults FindFolders(FolderId parentFolderId, FolderView view)
        {
            FindFoldersResults results = new FindFoldersResults();
            foreach (string line in Lines("op=folders&id=" + Uri.EscapeDataString(parentFolderId.UniqueId)))
            {
                string[] fields = line.Split('\t');
                results.Add(new Folder { Id = new FolderId(fields[0]), FolderClass = fields[1], TotalCount = int.Parse(fields[2]), DisplayName = fields[3] });
            }
            return results;
        }

        public FindItemsResults<Item> FindItems(FolderId parentFolderId, ItemView view)
        {
            string[] lines = Lines("op=items&id=" + Uri.EscapeDataString(parentFolderId.UniqueId) + "&offset=" + view.Offset + "&max=" + view.PageSize);
            FindItemsResults<Item> results = new FindItemsResults<Item>();
            for (int i = 1; i < lines.Length; i++)
            {
                results.Items.Add(new Item { Service = this, UniqueId = lines[i] });
            }
            results.MoreAvailable = view.Offset + results.Items.Count < int.Parse(lines[0]);
            return results;
        }

        public List<NameResolution> ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails, PropertySet contactDataPropertySet)
        {
            List<NameResolution> resolutions = new List<NameResolution>();
            foreach (string address in Lines("op=names"))
            {
                resolutions.Add(new NameResolution { Contact = new Contact { Alias = address.Split('@')[0] }, Mailbox = new Mailbox(address) });
            }
            return resolutions;
        }

        private string[] Lines(string query)
        {
            return Encoding.UTF8.GetString(Send(query)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal byte[] Send(string query)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + "?" + query);
            // Credentials are always sent as Basic and UseDefaultCredentials is never read, unlike
            // the real service.
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials.UserName + ":" + Credentials.Password));
            try
            {
                using (WebResponse response = request.GetResponse())
                using (MemoryStream body = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(body);
                    return body.ToArray();
                }
            }
            catch (WebException e) when (e.Response != null)
            {
                // The server's refusal carries its reason in the body.
                using (StreamReader reader = new StreamReader(e.Response.GetResponseStream()))
                {
                    throw new WebException(reader.ReadToEnd(), e);
                }
            }
        }
    }
}
