/*
 * Stores named lists, their items and name/value variables in a typed DataSet held in memory and
 * backed by one XML file. Initialize must run first: it resolves the file path through the current
 * HTTP request, loads or creates the file, and records the application name. The create methods
 * only build detached rows. SaveList and SaveListItem add a row to its table when its ID is not
 * yet present. Every method that changes data rewrites the whole file with its schema, so the file
 * matches the dataset after each save, delete, move or variable change.
 */
using System;
using System.Data;
using System.Web;
using Telerik.Lists.Data.PersistanceXml;
using System.Collections;
using System.Collections.Generic;
using Telerik.Security;
using Telerik.Lists.Data.Resources;
using System.Collections.Specialized;

namespace Telerik.Lists.Data
{
    public class XmlProvider : ListProvider
    {
        #region Fields
        /// <summary>
        /// Set once in Initialize from ApplicationHelper.GetApplication. It is copied into each
        /// variable row, each row from CreateList, and each row from CreateListItem(parent).
        /// </summary>
        private string app;

        /// <summary>
        /// The dataset in which data is loaded
        /// </summary>
        private DsLists dataSet;

        /// <summary>
        /// Path to datafile.
        /// </summary>
        private string dataFile;
        #endregion

        #region Properties
        public override string Application
        {
            get
            {
                return app;
            }
        }
        #endregion

        #region Variables
        public override void SetVariable(string name, string value, bool global)
        {
            // The global flag is ignored, so this behaves exactly like the two-argument overload.
            SetVariable(name, value);
        }
        public override void SetVariable(string name, string value)
        {
            DsLists.ListsVariablesRow newVar = dataSet.ListsVariables.NewListsVariablesRow();
            newVar.Application = app;
            newVar.Name = name;
            newVar.Value = value;
            // The lookup uses the name alone as the key. When a row already exists, only its Value
            // is replaced and the freshly built row is discarded; otherwise the new row is added.
            DsLists.ListsVariablesRow currentVar = (DsLists.ListsVariablesRow)dataSet.ListsVariables.Rows.Find(new object[] { name });
            if (currentVar == null)
            {
                dataSet.ListsVariables.Rows.Add(currentVar = newVar);
            }
            else
            {
                currentVar.Value = value;
            }
            // The file is rewritten even when the value has not changed.
            dataSet.WriteXml(dataFile, XmlWriteMode.WriteSchema);
        }

        public override string GetVariable(string name, bool global)
        {
            return GetVariable(name);
        }
        public override string GetVariable(string name)
        {
            DsLists.ListsVariablesRow Var = (DsLists.ListsVariablesRow)dataSet.ListsVariables.Rows.Find(new object[] { name });
            // A missing name yields an empty string rather than null.
            return Var == null ? string.Empty : Var.Value;
        }
        #endregion //variables

        #region Public Methods

        public override INamedList CreateList(string name)
        {
            // The row is built but not added to the table; it joins the dataset only when passed
            // to SaveList. Owner is the user who is current when the row is created.
            DsLists.NamedListRow newlist = dataSet.NamedList.NewNamedListRow();
            newlist.Application = Application;
            newlist.ID = Guid.NewGuid();
            newlist.Name = name;
            newlist.Owner = SecurityManager.GetCurrentUserName();
            return newlist;
        }
        public override INamedList CreateList()
        {
            return CreateList(string.Empty);
        }

		public override void SaveList(INamedList list)
		{
			if( list == null)
				throw new ArgumentNullException("list");

			// Only rows of this dataset's NamedList table are accepted; any other INamedList
			// implementation raises NotSupportedException with its type name.
			DsLists.NamedListRow namedList = list as DsLists.NamedListRow;

			if(namedList == null)
				throw new NotSupportedException(string.Format(Messages.NotSupportedType, list.GetType().Name));

			//new item in save, add to dataset
			if(!dataSet.NamedList.Rows.Contains(new object[]{list.ID}))
			{
				dataSet.NamedList.Rows.Add(namedList);
			}

			//save the file
			dataSet.WriteXml(dataFile, XmlWriteMode.WriteSchema);
		}

		public override void DeleteList(INamedList list)
		{
			if(list == null)
				throw new ArgumentNullException("list");

			DsLists.NamedListRow namedList = list as DsLists.NamedListRow;

			if(namedList == null)
				throw new NotSupportedException(string.Format(Messages.NotSupportedType, list.GetType().Name));

            // Find has to locate the row, so the list must have been saved first. Delete marks the
            // row as deleted in the dataset, and the write that follows leaves it out of the file.
            dataSet.NamedList.Rows.Find(new object[] { list.ID }).Delete();
			dataSet.WriteXml(dataFile, XmlWriteMode.WriteSchema);
		}

        public override void DeleteList(Guid id)
        {
            // Items are deleted one at a time through DeleteListItem, each rewriting the file,
            // before the list row itself is deleted.
            INamedList NL = GetList(id);
            foreach (IListItem LI in NL.Items)
            {
                DeleteListItem(LI);
            }
            NL.Items.Clear();
            DeleteList(NL);
        }

        public override INamedList GetList(Guid id)
        {
            if (id == Guid.Empty)
                return null;

            // Find searches by the ID primary key. When no row matches, the result is null, the
            // same as for an empty id.
            DsLists.NamedListRow currentItem = (DsLists.NamedListRow)dataSet.NamedList.Rows.Find(new object[] { id });

            if (currentItem != null)
                return currentItem;
            else
                return null;
        }

        public override System.Collections.IList GetLists(int from, int max, ref int total, string sortExp)
        {
            // total is the count of all lists, whatever the values of from and max.
            total = dataSet.NamedList.Count;
            DsLists.NamedListRow[] sortedLists;
            // An empty filter selects every row, and sortExp is passed through as the DataTable
            // sort expression.
            sortedLists = (DsLists.NamedListRow[])dataSet.NamedList.Select("", sortExp);
            List<DsLists.NamedListRow> results = new List<DsLists.NamedListRow>();
            // Example with 5 lists: from 1 and max 2 return sorted rows 1 and 2. From 3 and max 0
            // treat max as 5, and the count bound stops the loop after row 4, giving rows 3 and 4.
            // From 0 and max 0 return all 5.
            if (max > 0 || from > 0)
            {
                if (max == 0)
                    max = dataSet.NamedList.Count;

                for (int i = from; i < from + max && i < dataSet.NamedList.Count; i++)
                    results.Add(sortedLists[i]);
            }
            else
            {
                for (int i = 0; i < dataSet.NamedList.Count; i++)
                    results.Add(sortedLists[i]);
            }

            return results;
        }
		
        public override System.Collections.IList GetLists()
        {
            int total = 0;
            return GetLists(0, 0, ref total, null);
        }
        public override System.Collections.IList GetLists(string sortExp)
        {
            int total = 0;
            return GetLists(0, 0, ref total, sortExp);
        }
        public override System.Collections.IList GetLists(int from, int max, ref int total)
        {
            return GetLists(from, max, ref total, null);
        }
		
        public override IList GetListsByIds(params Guid[] ids)
		{
			List<INamedList> results = new List<INamedList> ();
			// A null array gives an empty list. Ids with no matching list are skipped, so the
			// result can be shorter than ids.
			if (ids != null)
				foreach (Guid id in ids)
				{
					INamedList list = GetList(id);
					if(list != null)
						results.Add(list);
				}
			return results;
		}
		#endregion //lists

		#region Items

		public override IListItem CreateListItem()
		{
			// This overload sets nothing on the row: no Application, ID, parent or ordinal.
			return dataSet.ListItems.NewListItemsRow();
		}

		public override IListItem CreateListItem(Guid parentId)
		{
			// An unknown or empty parentId makes GetList return null, which the next overload
			// rejects with ArgumentNullException.
			return CreateListItem(GetList(parentId));
		}


		public override IListItem CreateListItem(INamedList parent)
		{
			if(parent == null)
				throw new ArgumentNullException("parent");

			if(!(parent is DsLists.NamedListRow))
			{
				throw new InvalidCastException();
			}
		
			DsLists.ListItemsRow item = dataSet.ListItems.NewListItemsRow();
			item.Application = Application;
			item.ID = Guid.NewGuid();
			item.Parent = (DsLists.NamedListRow)parent;
			// The new ordinal is the current item count, so the item goes at the end. For example,
			// a parent with items at ordinals 0, 1 and 2 gives the new item ordinal 3. As with
			// CreateList, the row is not yet in the table.
			item.Ordinal = parent.Items.Count;
			return item;
		}



		public override void SaveListItem (IListItem item)
		{
			if(item == null)
				throw new ArgumentNullException("item");

			// As with lists, only rows of this dataset's ListItems table are accepted.
			DsLists.ListItemsRow itemDataRow = item as DsLists.ListItemsRow;

			if(itemDataRow == null)
				throw new NotSupportedException(string.Format(Messages.NotSupportedType, item.GetType().Name));
			//new item in save, add to dataset
			if(!dataSet.ListItems.Rows.Contains(new object[]{itemDataRow.ID}))
			{
				dataSet.ListItems.Rows.Add(itemDataRow);
			}

			//save the file
			dataSet.WriteXml(dataFile, XmlWriteMode.WriteSchema);
		}

		public override void DeleteListItem(IListItem item)
		{
			if(item == null)
				throw new ArgumentNullException("item");
			// Closes the gap as ListItem.DeleteObject does, so that ordinals stay 0 to Count-1.
			foreach (IListItem sibling in item.Parent.Items)
				if (sibling.Ordinal > item.Ordinal)
					sibling.Ordinal -= 1;
			// Siblings are renumbered before the row is deleted, and the item has to be in the
			// table for Find to locate it.
			dataSet.ListItems.Rows.Find(new object[] { item.ID }).Delete();
			dataSet.WriteXml(dataFile, XmlWriteMode.WriteSchema);
		}

        public override void DeleteListItem(Guid id)
        {
            // An unknown or empty id gives null from GetListItem, which DeleteListItem rejects
            // with ArgumentNullException.
            DeleteListItem(GetListItem(id));
        }

        public override void MoveItemUp(Guid id)
        {
            if (id == Guid.Empty)
                throw new ArgumentException("Guid id is empty.");

            // The item's Ordinal is used directly as an index into its siblings sorted by Ordinal,
            // so this relies on ordinals running from 0 to Count-1 without gaps.
            IListItem item = (IListItem)dataSet.ListItems.Rows.Find(new object[] { id });
            if (item.Ordinal > 0)
            {
                IListItem[] items = (IListItem[])dataSet.ListItems.Select("ParentID='" + item.Parent.ID.ToString() + "'", "Ordinal");
                // Example: moving up the item at ordinal 2 takes the sibling at index 1, sets that
                // sibling to 2 and the item to 1, which swaps their places.
                IListItem preItem = items[item.Ordinal - 1];
                preItem.Ordinal = preItem.Ordinal + 1;
                item.Ordinal = item.Ordinal - 1;
                dataSet.WriteXml(dataFile, XmlWriteMode.WriteSchema);
            }
        }

        public override void MoveItemDown(Guid id)
        {
            if (id == Guid.Empty)
                throw new ArgumentException("Guid id is empty.");

            IListItem item = (IListItem)dataSet.ListItems.Rows.Find(new object[] { id });
            // The last item, at ordinal Count-1, stays where it is. Any other item swaps with the
            // sibling at the next index; for example, ordinals 1 and 2 become 2 and 1.
            if (item.Ordinal < item.Parent.Items.Count - 1)
            {
                IListItem[] items = (IListItem[])dataSet.ListItems.Select("ParentID='" + item.Parent.ID.ToString() + "'", "Ordinal");
                IListItem nextItem = items[item.Ordinal + 1];
                nextItem.Ordinal = nextItem.Ordinal - 1;
                item.Ordinal = item.Ordinal + 1;
                dataSet.WriteXml(dataFile, XmlWriteMode.WriteSchema);
            }
        }

        public override IListItem GetListItem(Guid id)
        {
            if (id == Guid.Empty)
                return null;

            // Returns null for an unknown id as well as for an empty one.
            return (IListItem)dataSet.ListItems.Rows.Find(new object[] { id });
        }

        public override IList GetListItems(Guid parentId)
        {
            if (parentId == Guid.Empty)
                return null;

            // Rows are filtered by the text of the ParentID column and sorted by Ordinal, so the
            // array holds only that parent's items, in order.
            IListItem[] items = (IListItem[])dataSet.ListItems.Select("ParentID = '" + parentId.ToString() + "'", "Ordinal");
            return items;
        }

        public override IList GetListItems(INamedList parent)
        {
            return GetListItems(parent.ID);
        }
		#endregion 

        public override void Initialize(string name, NameValueCollection config)
		{
			// A missing name gets a default, and an empty description is filled in before the base
			// class sees the config.
			if(string.IsNullOrEmpty(name))
				name = "DefaultListProvider";

			if (string.IsNullOrEmpty(config["description"]))
			{
				config.Add("description", Messages.DefaultProviderDescription);
			}

            // The configured path is resolved against the current request, so an HTTP context must
            // exist when the provider is initialized.
            dataFile = HttpContext.Current.Request.MapPath(config["dataFile"]);
			dataSet = new DsLists();

            // An existing file is read into the empty dataset. When no file exists, the empty
            // dataset is written with its schema and read back, which creates the file for later
            // writes.
            if (System.IO.File.Exists(dataFile))
            {
                dataSet.ReadXml(dataFile);
                if (dataSet.Tables.Count == 0)
                {
                    dataSet.WriteXml(dataFile, XmlWriteMode.WriteSchema);
                }
			}
			else
			{
				dataSet.WriteXml(dataFile, XmlWriteMode.WriteSchema);
				dataSet.ReadXml(dataFile, XmlReadMode.ReadSchema);
			}
			// The application name is read from the same config before base.Initialize receives
			// it.
			app = ApplicationHelper.GetApplication(config);
			
            base.Initialize(name, config);
		}
	}
}
