/*
 * xUnit tests that drive XmlProvider through ListProvider the way the host does. The constructor
 * fakes an ASP.NET application folder, a request and a user named editor, and Start initializes a
 * provider on a data file unique to the test instance. Many tests start a second provider on the
 * same file to check that what the first saved was written to disk and read back. Helpers save
 * lists and items and pull IDs or names out of the untyped IList results so they can be compared.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Telerik.Lists.Data;
using Telerik.Lists.PersistentObjects;
using Xunit;

namespace Telerik.Lists.Tests
{
    /// <summary>
    /// XmlProvider as the host calls it: Initialize(name, config) inside a web request, then the
    /// list jobs. Each test has a data file of its own in one application folder.
    /// </summary>
    public class XmlProviderTests
    {
        /// <summary>
        /// Shared by every test and set as the physical application path, ending in a separator as
        /// Program's root does.
        /// </summary>
        private static readonly string AppFolder = Path.Combine(Path.GetTempPath(), "lists-tests") + Path.DirectorySeparatorChar;

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own file in the shared
        /// folder.
        /// </summary>
        private readonly string dataFile = "lists-" + Guid.NewGuid().ToString("N") + ".xml";

        public XmlProviderTests()
        {
            Directory.CreateDirectory(AppFolder);
            AppDomain.CurrentDomain.SetData(".appPath", AppFolder);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", TextWriter.Null));
            // Set before any Start, so that the Owner assertions see the name editor.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("editor"), new string[0]);
        }

        /// <summary>
        /// The data file is given as an app-relative ~/ path, which the first test expects to
        /// resolve into AppFolder. The default name Lists is what Name then reports.
        /// </summary>
        private XmlProvider Start(string name = "Lists")
        {
            XmlProvider provider = new XmlProvider();
            NameValueCollection config = new NameValueCollection();
            config.Add("dataFile", "~/" + dataFile);
            config.Add("applicationName", "/site");
            provider.Initialize(name, config);
            return provider;
        }

        private static INamedList SavedList(ListProvider provider, string name)
        {
            INamedList list = provider.CreateList(name);
            provider.SaveList(list);
            return list;
        }

        private static IListItem[] SavedItems(ListProvider provider, INamedList list, int count)
        {
            IListItem[] items = new IListItem[count];
            for (int i = 0; i < count; i++)
            {
                // Items are created through the Guid overload, so the provider must find the list
                // by its ID.
                items[i] = provider.CreateListItem(list.ID);
                provider.SaveListItem(items[i]);
            }
            return items;
        }

        private static Guid[] Ids(IList items)
        {
            Guid[] ids = new Guid[items.Count];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = ((IListItem)items[i]).ID;
            return ids;
        }

        private static string[] Names(IList lists)
        {
            string[] names = new string[lists.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = ((Data.PersistanceXml.DsLists.NamedListRow)lists[i]).Name;
            return names;
        }

        [Fact]
        public void StartCreatesTheMissingFileAndASecondProviderSeesWhatTheFirstSaved()
        {
            // An empty provider name makes Name fall back to DefaultListProvider. Starting also
            // creates the missing file and writes the schema into it.
            XmlProvider first = Start("");
            string path = Path.Combine(AppFolder, dataFile);
            Assert.True(File.Exists(path));
            Assert.Contains("xs:schema", File.ReadAllText(path));
            Assert.Equal("DefaultListProvider", first.Name);
            Assert.Equal("XML based lists persistance provider", first.Description);
            Assert.Equal("/site", first.Application);

            INamedList list = SavedList(first, "News");
            IListItem item = SavedItems(first, list, 1)[0];
            first.SetVariable("Theme", "dark");

            // The second provider reads the file the first one wrote, so the list, the item and
            // the variable must be on disk right after SaveList, SaveListItem and SetVariable,
            // with no flush in between.
            XmlProvider second = Start();
            Assert.Equal("Lists", second.Name);
            Assert.Equal("News", Names(second.GetLists())[0]);
            Assert.Equal(new[] { item.ID }, Ids(second.GetListItems(list.ID)));
            Assert.Equal("dark", second.GetVariable("Theme"));
        }

        [Fact]
        public void VariablesAreSetOverwrittenAndRead()
        {
            XmlProvider provider = Start();
            provider.SetVariable("Theme", "light");
            // The overwrite uses the global overload and is read back through both, so the flag
            // does not keep two separate values.
            provider.SetVariable("Theme", "dark", true);
            Assert.Equal("dark", provider.GetVariable("Theme"));
            Assert.Equal("dark", provider.GetVariable("Theme", true));
            Assert.Equal(string.Empty, provider.GetVariable("Missing"));
        }

        [Fact]
        public void CreatedListIsOwnedByTheCurrentUserAndStoredOnceSaved()
        {
            XmlProvider provider = Start();
            var list = (Data.PersistanceXml.DsLists.NamedListRow)provider.CreateList("News");
            Assert.Equal("editor", list.Owner);
            Assert.Equal("/site", list.Application);
            Assert.NotEqual(Guid.Empty, list.ID);
            // CreateList alone stores nothing: the list appears only after SaveList, and saving
            // the same row again updates it instead of adding a duplicate.
            Assert.Empty(provider.GetLists());

            provider.SaveList(list);
            list.Name = "Events";
            provider.SaveList(list);
            Assert.Equal(new[] { "Events" }, Names(provider.GetLists()));
            // A list created without a name gets an empty string, not null.
            Assert.Equal(string.Empty, ((Data.PersistanceXml.DsLists.NamedListRow)provider.CreateList()).Name);
        }

        [Fact]
        public void ListsAreReadByIdSortedPagedAndByIds()
        {
            XmlProvider provider = Start();
            // Lists are created out of name order, so the sort by Name is actually tested.
            INamedList b = SavedList(provider, "b");
            INamedList c = SavedList(provider, "c");
            INamedList a = SavedList(provider, "a");

            // Same, not Equal: GetList returns the very row object that was saved.
            Assert.Same(b, provider.GetList(b.ID));
            Assert.Null(provider.GetList(Guid.NewGuid()));
            Assert.Equal(new[] { "a", "b", "c" }, Names(provider.GetLists("Name")));

            int total = 0;
            // Sorted, the lists are a, b, c. From 1 with max 1 gives b, so from is zero-based;
            // from 1 with max 0 gives b and c, so 0 means no limit; from 2 with max 5 stops at the
            // end with c. total is 3 throughout.
            Assert.Equal(new[] { "b" }, Names(provider.GetLists(1, 1, ref total, "Name")));
            Assert.Equal(3, total);
            Assert.Equal(new[] { "b", "c" }, Names(provider.GetLists(1, 0, ref total, "Name")));
            Assert.Equal(new[] { "c" }, Names(provider.GetLists(2, 5, ref total, "Name")));

            // The unknown ID is skipped and the found lists keep the order of the IDs given, a
            // then c. A null array gives an empty result rather than an exception.
            IList found = provider.GetListsByIds(a.ID, Guid.NewGuid(), c.ID);
            Assert.Equal(new[] { a, c }, new[] { found[0], found[1] });
            Assert.Equal(2, found.Count);
            Assert.Empty(provider.GetListsByIds(null));
        }

        [Fact]
        public void DeletingAListByIdDeletesItsItems()
        {
            XmlProvider provider = Start();
            INamedList kept = SavedList(provider, "kept");
            INamedList list = SavedList(provider, "gone");
            Guid id = list.ID;
            Guid[] itemIds = Ids(SavedItems(provider, list, 2));
            SavedItems(provider, kept, 1);

            // A restarted provider knows only what is in the file, so it must find the deleted
            // list's items there by the list's ID.
            XmlProvider restarted = Start();
            restarted.DeleteList(id);

            Assert.Null(restarted.GetList(id));
            Assert.Single(restarted.GetLists());
            Assert.Null(restarted.GetListItem(itemIds[0]));
            Assert.Null(restarted.GetListItem(itemIds[1]));
            // Reading once more shows that the deletion of the list and its two items reached the
            // file, while the other list and its item remain.
            XmlProvider reread = Start();
            Assert.Equal(new[] { "kept" }, Names(reread.GetLists()));
            Assert.Empty(reread.GetListItems(id));
            Assert.Single(reread.GetListItems(kept.ID));
        }

        [Fact]
        public void ItemsAreAppendedWithTheNextOrdinal()
        {
            XmlProvider provider = Start();
            INamedList list = SavedList(provider, "News");
            IListItem[] items = SavedItems(provider, list, 3);

            // Ordinals start at 0 and each new item takes the next one. Parent and list.Items go
            // through the relation, so Items counts all three.
            Assert.Equal(new[] { 0, 1, 2 }, new[] { items[0].Ordinal, items[1].Ordinal, items[2].Ordinal });
            Assert.Same(list, items[2].Parent);
            Assert.Equal(3, list.Items.Count);
            Assert.Same(items[1], provider.GetListItem(items[1].ID));
            Assert.Equal("/site", ((Data.PersistanceXml.DsLists.ListItemsRow)items[0]).Application);
        }

        [Fact]
        public void ItemsAreReadInOrdinalOrder()
        {
            XmlProvider provider = Start();
            INamedList list = SavedList(provider, "News");
            IListItem[] items = SavedItems(provider, list, 3);
            SavedItems(provider, SavedList(provider, "Other"), 1);
            // Saving swapped ordinals for the first and third items must turn the order into c, b,
            // a, so GetListItems sorts by Ordinal, not by insertion. The item in the Other list
            // checks that only this list's items are returned.
            items[0].Ordinal = 2;
            items[2].Ordinal = 0;
            provider.SaveListItem(items[0]);
            provider.SaveListItem(items[2]);

            Guid[] expected = { items[2].ID, items[1].ID, items[0].ID };
            Assert.Equal(expected, Ids(provider.GetListItems(list.ID)));
            Assert.Equal(expected, Ids(provider.GetListItems(list)));
        }

        [Fact]
        public void ItemsMoveUpAndDownButNotPastEitherEnd()
        {
            XmlProvider provider = Start();
            INamedList list = SavedList(provider, "News");
            IListItem[] items = SavedItems(provider, list, 3);
            Guid a = items[0].ID, b = items[1].ID, c = items[2].ID;

            // Starting from a(0), b(1), c(2), moving c up gives a, c, b, and moving a down gives
            // c, a, b. After that c is first and b is last, so the next two calls change nothing,
            // which a freshly started provider confirms from the file.
            provider.MoveItemUp(c);
            Assert.Equal(new[] { a, c, b }, Ids(provider.GetListItems(list.ID)));
            provider.MoveItemDown(a);
            Assert.Equal(new[] { c, a, b }, Ids(provider.GetListItems(list.ID)));

            provider.MoveItemUp(c);
            provider.MoveItemDown(b);
            Assert.Equal(new[] { c, a, b }, Ids(Start().GetListItems(list.ID)));
        }

        [Fact]
        public void DeletedItemIsGoneAndTheOrdinalsAfterItCloseUp()
        {
            XmlProvider provider = Start();
            INamedList list = SavedList(provider, "News");
            Guid[] ids = Ids(SavedItems(provider, list, 3));
            Guid a = ids[0], b = ids[1], c = ids[2];

            // Deleting b from a(0), b(1), c(2) leaves a(0), c(1) on disk, so the later ordinal
            // closes up. After moving c up, the new item d takes ordinal 2, giving c, a, d.
            provider.DeleteListItem(b);

            Assert.Null(provider.GetListItem(b));
            IList left = Start().GetListItems(list.ID);
            Assert.Equal(new[] { a, c }, Ids(left));
            Assert.Equal(new[] { 0, 1 }, new[] { ((IListItem)left[0]).Ordinal, ((IListItem)left[1]).Ordinal });

            provider.MoveItemUp(c);
            IListItem d = SavedItems(provider, list, 1)[0];
            Assert.Equal(2, d.Ordinal);
            Assert.Equal(new[] { c, a, d.ID }, Ids(Start().GetListItems(list.ID)));
        }

        [Fact]
        public void WrongArgumentsAreRefused()
        {
            XmlProvider provider = Start();
            // null arguments raise ArgumentNullException. The PersistentObjects classes NamedList
            // and ListItem are refused with NotSupportedException naming the type, but
            // CreateListItem fails on the cast with InvalidCastException.
            Assert.Throws<ArgumentNullException>(() => provider.SaveList(null));
            Assert.Throws<ArgumentNullException>(() => provider.DeleteList((INamedList)null));
            Assert.Throws<ArgumentNullException>(() => provider.CreateListItem((INamedList)null));
            Assert.Throws<ArgumentNullException>(() => provider.SaveListItem(null));
            Assert.Throws<ArgumentNullException>(() => provider.DeleteListItem((IListItem)null));

            NotSupportedException notOurs = Assert.Throws<NotSupportedException>(() => provider.SaveList(new NamedList()));
            Assert.Contains("NamedList", notOurs.Message);
            Assert.Contains("is not supported by this provider", notOurs.Message);
            Assert.Throws<NotSupportedException>(() => provider.DeleteList(new NamedList()));
            Assert.Throws<NotSupportedException>(() => provider.SaveListItem(new ListItem()));
            Assert.Throws<InvalidCastException>(() => provider.CreateListItem(new NamedList()));

            // Guid.Empty is an error for the move methods but simply finds nothing for the
            // lookups. GetListItems then returns null rather than an empty list.
            Assert.Throws<ArgumentException>(() => provider.MoveItemUp(Guid.Empty));
            Assert.Throws<ArgumentException>(() => provider.MoveItemDown(Guid.Empty));
            Assert.Null(provider.GetList(Guid.Empty));
            Assert.Null(provider.GetListItem(Guid.Empty));
            Assert.Null(provider.GetListItems(Guid.Empty));
        }
    }
}
