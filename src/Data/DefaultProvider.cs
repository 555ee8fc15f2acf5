/*
 * Stores named lists, their items and name/value variables through an ORM data provider, scoping
 * every record by an application name. Initialize must run first: it sets the application name and
 * the provider, then checks a stored schema version against the assembly's build number and
 * upgrades the database when they differ. Objects loaded by id are joined to a new transaction.
 * The save and delete methods reuse an object's attached transaction, or create one, and commit
 * it. List paging happens in memory after every list for the application has been loaded.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Collections.Specialized;
using System.Collections;
using Nolics.ORMapper.Base;
using Telerik.DataAccess;
using System.Reflection;
using Telerik.Lists;
using System.Web.Security;
using System.Security.Cryptography;
using Telerik.Lists.PersistentObjects;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;

namespace Telerik.Lists.Data
{
    #region Providers

    #region DefaultListProvider

    public class DefaultProvider : ListProvider
    {
        /// <summary>
        /// Application name that scopes every query and key. It is assigned in Initialize and is
        /// null before that.
        /// </summary>
        private string app;

        /// <summary>
        /// ORM provider built from the configured connection string name in Initialize. Every load
        /// and create uses it, and the ownership checks compare objects against it.
        /// </summary>
        private OdbDataProvider odbProvider;

        #region ListProvider overrides

        public override string Application
        {
            get { return app; }
        }
        public override void SetVariable(string name, string value)
        {
            SetVariable(name, value, false);
        }
        /// <summary>
        /// Works as an upsert. A key object made of Application and Name is loaded by primary key,
        /// and a new record is created in the transaction only if none exists. The value is
        /// assigned after Create or Join so that the transaction records it before the commit.
        /// </summary>
        public override void SetVariable(string name, string value, bool global)
        {
            Transaction tr = new Transaction();

            Variable var = new Variable();
            // Global variables are stored under the application "_", so they are shared by every
            // application that uses the same database.
            var.Application = global ? "_" : app;
            var.Name = name;

            Variable result = (Variable)OdbClass.LoadByPrimaryKey(var, this.odbProvider, ObDataCache.Current);
            if (result == null)
                tr.Create(result = var, odbProvider);
            else
                tr.Join(result);

            result.Value = value;

            tr.Commit();
        }

        public override string GetVariable(string name)
        {
            return GetVariable(name, false);
        }
        /// <summary>
        /// A missing variable and one stored with an empty value both return String.Empty, so
        /// callers cannot tell them apart.
        /// </summary>
        public override string GetVariable(string name, bool global)
        {
            Variable var = new Variable();
            var.Application = global ? "_" : app;
            var.Name = name;

            Variable result = (Variable)OdbClass.LoadByPrimaryKey(var, odbProvider, ObDataCache.Current);
            if (result != null)
                return result.Value;

            return String.Empty;
        }

        public override INamedList CreateList()
        {
            return CreateList(String.Empty);
        }
        /// <summary>
        /// Builds the list in memory only; nothing is persisted until SaveList. The owner is the
        /// current user name and Created is local time.
        /// </summary>
        public override INamedList CreateList(string name)
        {
            NamedList nl = new NamedList();
            nl.Application = Application;
            nl.Name = name;
            nl.Owner = Telerik.Security.SecurityManager.GetCurrentUserName();
            nl.Created = DateTime.Now;
            return nl;
        }
        public override void SaveList(INamedList list)
        {
            if (list is null)
            {
                throw new ArgumentNullException("list");
            }
            IOdbClass pObj = list as IOdbClass;
            if (pObj == null)
            {
                throw new NotSupportedException(
                    String.Format(Resources.Messages.NotSupportedType, list.GetType().Name));
            }
            // A new object has no provider yet, so only objects that are already persisted must
            // belong to this provider.
            if ((pObj.CurrentState != OdbObjectStates.New) && (pObj.Provider != odbProvider))
            {
                throw new InvalidOperationException(Resources.Messages.ItemBelongsToOtherProvider);
            }
            // A transaction already attached, such as the one GetList joins, is reused and
            // committed. Otherwise a new one registers new objects with Create and existing ones
            // with Join before committing.
            Transaction tr = pObj.CurrentTransaction;
            if (tr == null)
            {
                tr = new Transaction();
                if (pObj.CurrentState == OdbObjectStates.New)
                {
                    tr.Create(pObj, odbProvider);
                }
                else
                {
                    tr.Join(pObj);
                }
            }
            tr.Commit();
        }
        public override void DeleteList(INamedList list)
        {
            if (list is null)
            {
                throw new ArgumentNullException("list");
            }
            IOdbClass pObj = list as IOdbClass;
            if (pObj == null)
            {
                throw new NotSupportedException(
                    String.Format(Resources.Messages.NotSupportedType, list.GetType().Name));
            }
            // Unlike SaveList, this check applies to new objects as well, so an unsaved list is
            // rejected here.
            if (pObj.Provider != odbProvider)
            {
                throw new InvalidOperationException(Resources.Messages.ItemBelongsToOtherProvider);
            }
            Transaction tr = pObj.CurrentTransaction;
            if (tr == null)
            {
                tr = new Transaction();
            }
            tr.Delete(pObj);
            tr.Commit();
        }

        /// <summary>
        /// GetList returns null for an empty or unknown id, which then makes DeleteList throw
        /// ArgumentNullException.
        /// </summary>
        public override void DeleteList(Guid id)
        {
            DeleteList(GetList(id));
        }

        /// <summary>
        /// Returns null for Guid.Empty or when no list matches the id within this application. A
        /// found list is joined to a fresh transaction, so later property changes are tracked and
        /// SaveList can commit them.
        /// </summary>
        public override INamedList GetList(Guid id)
        {
            if (id == Guid.Empty)
                return null;

            NamedList nl = new NamedList();
            nl.ID = id;
            nl.Application = Application;
            nl = (NamedList)OdbClass.LoadByPrimaryKey(nl, odbProvider, ObDataCache.Current);
            if (nl != null)
            {
                IOdbClass result = nl;
                if (result.CurrentTransaction == null)
                {
                    new Transaction().Join(result);
                }
            }
            return nl;
        }

        public override IList GetLists()
        {
            int total = 0;
            return GetLists(0, 0, ref total);
        }
        public override IList GetLists(string sortExp)
        {
            int total = 0;
            return GetLists(0, 0, ref total, sortExp);
        }
        public override IList GetLists(int from, int max, ref int total)
        {
            return GetLists(from, max, ref total, null);
        }
        /// <summary>
        /// Loads every list for the application, ordered by sortExp or by "Name", and sets total to
        /// the full count before slicing. from=0 and max=0 return everything. With 25 lists,
        /// from=10 and max=10 give indices 10 to 19 with total 25. With from=20 and max=0, max
        /// becomes 25 and the loop stops at index 24 because of Count.
        /// </summary>
        public override IList GetLists(int from, int max, ref int total, string sortExp)
        {
            NamedLists list = new NamedLists();
            list.Provider = odbProvider;
            if (sortExp != null && sortExp.Length > 0)
            {
                list.OrderBy = sortExp;
            }
            else
            {
                list.OrderBy = "Name";
            }
            list.AndCondition("Application", QueryCondition.Equals, app);
            list.LoadAll();

            total = list.Count;

            if (max > 0 || from > 0)
            {
                NamedLists pList = new NamedLists();
                pList.Provider = odbProvider;
                if (max == 0)
                {
                    max = list.Count;
                }
                for (int j = from; j < from + max && j < list.Count; j++)
                {
                    pList.Add(list[j]);
                }
                list = pList;
            }

            return list;
        }
        /// <summary>
        /// Ids that match no list are skipped silently, and a null array yields an empty list.
        /// </summary>
        public override IList GetListsByIds(params Guid[] ids)
        {

            List<INamedList> result = new List<INamedList>();
            if (ids != null)
            {
                INamedList nl;
                foreach (Guid gd in ids)
                {
                    nl = GetList(gd);
                    if (nl != null)
                    {
                        result.Add(nl);
                    }
                }
            }
            return result;

        }
        public override IListItem CreateListItem()
        {
            return new ListItem();
        }
        /// <summary>
        /// An empty or unknown parentId makes GetList return null, so the overload below throws
        /// ArgumentNullException.
        /// </summary>
        public override IListItem CreateListItem(Guid parentId)
        {
            return CreateListItem(GetList(parentId));
        }
        
        /// <summary>
        /// The parent must be the concrete NamedList type. The new item's Ordinal equals the
        /// current item count, which places it at the end: with 3 items it gets ordinal 3. The item
        /// is not saved here.
        /// </summary>
        public override IListItem CreateListItem(INamedList parent)
        {
            if (parent is null)
            {
                throw new ArgumentNullException("parent");
            }
            if (!(parent is NamedList))
            {
                throw new InvalidCastException();
            }
            ListItem item = new ListItem();
            item.Parent = (NamedList)parent;
            item.Ordinal = parent.Items.Count;
            return item;
        }
        public override void SaveListItem(IListItem item)
        {
            if (item is null) throw new ArgumentNullException("item");
            
            IOdbClass pObj = item as IOdbClass;
            if (pObj == null)
                throw new NotSupportedException(
                    String.Format(Resources.Messages.NotSupportedType, item.GetType().Name));
            if ((pObj.CurrentState != OdbObjectStates.New) &&
                (pObj.Provider != odbProvider))
                throw new InvalidOperationException(Resources.Messages.ItemBelongsToOtherProvider);

            Transaction tr = pObj.CurrentTransaction;
            if (tr == null)
            {
                tr = new Transaction();
                if (pObj.CurrentState == OdbObjectStates.New)
                {
                    tr.Create(pObj, odbProvider);
                }
                else
                {
                    tr.Join(pObj);
                }
            }
            tr.Commit();
            
        }
        public override void DeleteListItem(IListItem item)
        {
            if (item is null) throw new ArgumentNullException("item");
            
            IOdbClass pObj = item as IOdbClass;
            if (pObj == null)
                throw new NotSupportedException(
                    String.Format(Resources.Messages.NotSupportedType, item.GetType().Name));
            if (pObj.Provider != odbProvider)
                throw new InvalidOperationException(Resources.Messages.ItemBelongsToOtherProvider);
            Transaction tr = pObj.CurrentTransaction;
            if (tr == null)
            {
                tr = new Transaction();
            }
            tr.Delete(pObj);
            tr.Commit();

        }
        /// <summary>
        /// An empty or unknown id gives null from GetListItem, so DeleteListItem throws
        /// ArgumentNullException.
        /// </summary>
        public override void DeleteListItem(Guid id)
        {
            DeleteListItem(GetListItem(id));
        }

        /// <summary>
        /// Swaps the item with its predecessor. GetListItem has already joined the item to a
        /// transaction; the neighbour is joined to the same one so that both ordinal changes commit
        /// together. Example: an item at ordinal 2 becomes 1, and the item found at position 1
        /// becomes 2.
        /// </summary>
        public override void MoveItemUp(Guid id)
        {
            if (id == Guid.Empty)
                throw new ArgumentException("Guid id is empty.");

            ListItem item = (ListItem)GetListItem(id);
            IOdbClass result = item;
            if (item.Ordinal > 0)
            {
                // Sorting by Ordinal lets the predecessor be found by position. This relies on
                // ordinals running contiguously from 0 with no gaps.
                item.Parent.Items.Sort("Ordinal", ListSortDirection.Ascending);
                ListItem others = (item.Parent.Items_static)[item.Ordinal - 1];
                result.CurrentTransaction.Join(others);
                others.Ordinal += 1;
                item.Ordinal -= 1;
                result.CurrentTransaction.Commit();
            }
        }
        /// <summary>
        /// Mirror of MoveItemUp that moves an item toward the end unless it is already last.
        /// Example: with 4 items, an item at ordinal 1 becomes 2, and the item found at position 2
        /// becomes 1.
        /// </summary>
        public override void MoveItemDown(Guid id)
        {
            if (id == Guid.Empty)
                throw new ArgumentException("Guid id is empty.");

            ListItem item = (ListItem)GetListItem(id);
            IOdbClass result = item;
            if (item.Ordinal < item.Parent.Items.Count - 1)
            {
                item.Parent.Items_static.Sort("Ordinal", ListSortDirection.Ascending);
                ListItem others = (item.Parent.Items_static)[item.Ordinal + 1];
                result.CurrentTransaction.Join(others);
                others.Ordinal -= 1;
                item.Ordinal += 1;
                result.CurrentTransaction.Join(item);
                result.CurrentTransaction.Commit();
            }
        }
        /// <summary>
        /// Same lookup as GetList, with the key made of ID and Application. The found item is
        /// joined to a fresh transaction, which MoveItemUp and MoveItemDown rely on.
        /// </summary>
        public override IListItem GetListItem(Guid id)
        {
            if (id == Guid.Empty)
                return null;

            ListItem li = new ListItem();
            li.ID = id;
            li.Application = Application;
            li = (ListItem)OdbClass.LoadByPrimaryKey(li, odbProvider, ObDataCache.Current);
            if (li != null)
            {
                IOdbClass result = li;
                if (result.CurrentTransaction == null)
                {
                    new Transaction().Join(result);
                }
            }
            return li;
        }
        /// <summary>
        /// Returns null for an empty parent id rather than an empty collection. The items are
        /// filtered by parent and application and ordered by Ordinal.
        /// </summary>
        public override IList GetListItems(Guid parentId)
        {
            if (parentId == Guid.Empty)
                return null;

            ListItems result = new ListItems();
            result.Provider = odbProvider;
            result.OrderBy = "Ordinal";
            result.AndCondition("ParentID", QueryCondition.Equals, parentId);
            result.AndCondition("Application", QueryCondition.Equals, app);
            result.LoadAll();

            return result;

        }
        public override IList GetListItems(INamedList parent)
        {
            // A null parent throws NullReferenceException here.
            return GetListItems(parent.ID);
        }
        #endregion

        #region Private properties

        private OdbDataProvider OdbProvider
        {
            get { return odbProvider; }
        }
        #endregion

        #region Initialize

        /// <summary>
        /// The instance lock serializes initialization. The config must be non-null and writable,
        /// because a default description is added to it when missing.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            lock (this)
            {
                if (String.IsNullOrEmpty(name))
                {
                    name = "DefaultListProvider";
                }
                if (string.IsNullOrEmpty(config["description"]))
                {
                    config.Add("description", Resources.Messages.DefaultProviderDescription);
                }

                app = ApplicationHelper.GetApplication(config);

                #region Database Schema Version

                Assembly asm = Assembly.GetExecutingAssembly();
                DataConnection.Initialize(false, asm);

                bool upgrade = false;
                // odbProvider must be assigned before GetVariable and SetVariable run below, since
                // both load through it.
                odbProvider = NolicsHelper.SetConnection(config["connectionStringName"], name);
                // The version is stored as a global variable. A missing value, a non-numeric value
                // or any failed read (for example, when the schema does not exist yet) triggers an
                // upgrade, as does a mismatch such as a stored "120" against build 121.
                try
                {
                    string version = GetVariable("SchemaVersion", true);
                    if (String.IsNullOrEmpty(version) || (Int32.Parse(version) != asm.GetName().Version.Build))
                        upgrade = true;
                }
                catch
                {
                    upgrade = true;
                }

                if (upgrade)
                {
                    // An upgrade requires an unrestricted SecurityPermission; without it a
                    // ProviderDatabaseUpgradeException is thrown. After upgrading, the new build
                    // number is written globally so the next start skips the upgrade.
                    SecurityPermission perm = new SecurityPermission(PermissionState.Unrestricted);
                    if (!SecurityManager.IsGranted(perm))
                    {
                        throw new ProviderDatabaseUpgradeException(this);
                    }
                    odbProvider.Upgrade();
                    SetVariable("SchemaVersion", asm.GetName().Version.Build.ToString(), true);
                }

                #endregion

                // The base initialization runs last, once the connection and schema are ready.
                base.Initialize(name, config);
            }
        }
        #endregion
    }

    #endregion

    #endregion
}
