/*
 * Command-line driver that plays the web host. It checks its three or four arguments, points the
 * AppDomain at an application folder and sets up a fake request and signed-in user. It then starts
 * an XmlProvider on the given data file and uses it to create and save one list, append the
 * requested number of items, move the last item up, and set and read back a variable. It prints
 * every list with its items, and finally tries to start a DefaultProvider, printing any exception
 * instead of failing. The exit code is 2 for bad arguments and 0 otherwise.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Telerik.Lists.Data;
using Telerik.Lists.Data.PersistanceXml;

namespace Telerik.Lists.Example
{
    /// <summary>
    /// Does what the host web application does: sets up a request on the application's folder,
    /// creates the providers from their settings and calls them for the list jobs.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int count;
            // The length test runs first, so args[2] exists before it is parsed. A third argument
            // that is not a whole number of 0 or more also prints the usage.
            if (args.Length < 3 || args.Length > 4 || !int.TryParse(args[2], out count) || count < 0)
            {
                Console.Error.WriteLine("usage: Example.exe <dataFile> <listName> <itemCount> [rootFolder]");
                Console.Error.WriteLine("  dataFile   the data file's virtual path, e.g. lists.xml");
                Console.Error.WriteLine("  rootFolder the web application's folder; the program's own by default");
                return 2;
            }

            // The host's set-up: the application's folder, a request on it and the signed-in user.
            string root = Path.GetFullPath(args.Length > 3 ? args[3] : AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(root);
            // The root gets exactly one trailing separator and becomes the physical application
            // path, with / as the virtual one. The MapPath call further down resolves the data
            // file's virtual path against these.
            AppDomain.CurrentDomain.SetData(".appPath", root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // The request is for default.aspx with an empty query, and its output is discarded.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", TextWriter.Null));
            // The user is the OS account name with no roles; the tests show a created list takes
            // this name as its Owner.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(Environment.UserName), new string[0]);

            XmlProvider lists = new XmlProvider();
            NameValueCollection config = new NameValueCollection();
            config.Add("dataFile", args[0]);
            config.Add("applicationName", "/example");
            // The name passed here is what the provider's Name reports afterwards.
            lists.Initialize("XmlListProvider", config);

            INamedList list = lists.CreateList(args[1]);
            lists.SaveList(list);
            // last stays null when count is 0, and that skips the move.
            IListItem last = null;
            for (int i = 0; i < count; i++)
            {
                last = lists.CreateListItem(list);
                lists.SaveListItem(last);
            }
            if (last != null)
            {
                // The last item swaps places with the one before it: with three items a, b, c the
                // order becomes a, c, b. With one item it stays where it is.
                lists.MoveItemUp(last.ID);
                Console.WriteLine("Moved item " + last.ID + " up.");
            }
            lists.SetVariable("LastList", args[1]);
            string variable = lists.GetVariable("LastList");

            Console.WriteLine("Lists in " + HttpContext.Current.Request.MapPath(args[0]) + ":");
            // Rows come back sorted by Name and are XmlProvider's own NamedListRow objects, which
            // is why Name and Owner can be read here.
            foreach (DsLists.NamedListRow row in lists.GetLists("Name"))
            {
                Console.WriteLine("  " + row.Name + " (owner " + row.Owner + ", " + row.ID + ")");
                // Items are listed in Ordinal order.
                foreach (IListItem item in lists.GetListItems(row))
                    Console.WriteLine("    " + item.Ordinal + ": " + item.ID);
            }
            Console.WriteLine("Variable LastList = " + variable);

            DefaultProvider database = new DefaultProvider();
            NameValueCollection databaseConfig = new NameValueCollection();
            databaseConfig.Add("connectionStringName", "ListsConnection");
            // Initialize can throw here, for instance the LicenseException from the mapper's trial
            // check that DefaultProviderTests expects. It is printed and the run still returns 0.
            try
            {
                database.Initialize("DefaultListProvider", databaseConfig);
                Console.WriteLine("DefaultProvider started.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("DefaultProvider: " + ex.GetType().Name + ": " + ex.Message);
            }
            return 0;
        }
    }
}
