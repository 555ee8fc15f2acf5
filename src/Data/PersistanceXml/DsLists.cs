/*
 * Typed DataSet with three tables (lists, list items and application variables), each served by
 * its own row class with typed column accessors. A relation from a list's ID to an item's ParentID
 * ties lists to their items: NamedListRow.Items walks it downward and ListItemsRow.Parent walks it
 * upward. Each table overrides GetRowType and NewRowFromBuilder, so rows made by NewRow or loaded
 * from XML are the typed classes. Because of that, XmlProvider can hand these rows out directly as
 * INamedList and IListItem, as its tests show.
 */
using System;
using System.Collections;
using System.Data;

namespace Telerik.Lists.Data.PersistanceXml
{
    /// <summary>
    /// Typed DataSet of XmlProvider: the lists, their items and the variables, kept in one XML
    /// file together with its schema.
    /// </summary>
    public class DsLists : DataSet
    {
        #region Fields
        /// <summary>
        /// The same instances go into Tables in the constructor, so the typed properties and Tables
        /// by name reach one and the same table.
        /// </summary>
        private NamedListDataTable tableNamedList;

        private ListItemsDataTable tableListItems;

        private ListsVariablesDataTable tableListsVariables;

        /// <summary>
        /// NamedList.ID -> ListItems.ParentID. It is made without constraints: the provider
        /// deletes a list's items itself, and the schema written with a foreign key constraint
        /// is not read back everywhere.
        /// </summary>
        private DataRelation relationNamedListListItems;
        #endregion

        public DsLists()
        {
            // DataSetName becomes the root element when the set is written as XML, so changing it
            // changes the file's layout.
            DataSetName = "DsLists";
            tableNamedList = new NamedListDataTable();
            tableListItems = new ListItemsDataTable();
            tableListsVariables = new ListsVariablesDataTable();
            // The tables must be in the set before the relation is added, because Relations.Add
            // refuses a relation whose tables belong to no set or to another set.
            Tables.Add(tableNamedList);
            Tables.Add(tableListItems);
            Tables.Add(tableListsVariables);
            // With false, no UniqueConstraint or ForeignKeyConstraint is created. An item whose
            // ParentID matches no list can still be stored, and GetChildRows simply returns an
            // empty array for a list without items.
            relationNamedListListItems = new DataRelation("NamedList_ListItems",
                tableNamedList.Columns["ID"], tableListItems.Columns["ParentID"], false);
            Relations.Add(relationNamedListListItems);
        }

        #region Properties
        public NamedListDataTable NamedList
        {
            get { return tableNamedList; }
        }

        public ListItemsDataTable ListItems
        {
            get { return tableListItems; }
        }

        public ListsVariablesDataTable ListsVariables
        {
            get { return tableListsVariables; }
        }
        #endregion

        #region Tables
        public class NamedListDataTable : DataTable
        {
            public NamedListDataTable() : base("NamedList")
            {
                // Application is a plain column outside the key, so one ID cannot be used twice in
                // a file even across applications. Adding a second row with an equal ID throws a
                // ConstraintException.
                Columns.Add("Application", typeof(string));
                DataColumn id = Columns.Add("ID", typeof(Guid));
                Columns.Add("Name", typeof(string));
                Columns.Add("Owner", typeof(string));
                PrimaryKey = new DataColumn[] { id };
            }

            /// <summary>
            /// Rows.Count also counts rows marked Deleted until AcceptChanges removes them.
            /// </summary>
            public int Count
            {
                get { return Rows.Count; }
            }

            public NamedListRow NewNamedListRow()
            {
                // NewRow goes through NewRowFromBuilder, so the cast always holds. The row stays
                // detached until it is added to Rows.
                return (NamedListRow)NewRow();
            }

            /// <summary>
            /// GetRowType and NewRowFromBuilder must agree: DataTable uses the first for typed row
            /// arrays such as Select results, and the second whenever it creates a row, including
            /// while reading XML.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(NamedListRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new NamedListRow(builder);
            }
        }

        public class ListItemsDataTable : DataTable
        {
            public ListItemsDataTable() : base("ListItems")
            {
                Columns.Add("Application", typeof(string));
                DataColumn id = Columns.Add("ID", typeof(Guid));
                // ParentID must have the same Guid type as NamedList.ID, since a DataRelation
                // refuses columns of differing types.
                Columns.Add("ParentID", typeof(Guid));
                // Ordinal has no uniqueness constraint, so the table itself does not keep one
                // list's ordinals distinct or gap-free.
                Columns.Add("Ordinal", typeof(int));
                PrimaryKey = new DataColumn[] { id };
            }

            public ListItemsRow NewListItemsRow()
            {
                return (ListItemsRow)NewRow();
            }

            protected override Type GetRowType()
            {
                return typeof(ListItemsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ListItemsRow(builder);
            }
        }

        /// <summary>
        /// Keyed by Name alone: XmlProvider finds a variable by its name.
        /// </summary>
        public class ListsVariablesDataTable : DataTable
        {
            public ListsVariablesDataTable() : base("ListsVariables")
            {
                Columns.Add("Application", typeof(string));
                DataColumn name = Columns.Add("Name", typeof(string));
                Columns.Add("Value", typeof(string));
                // Because Application is not in the key, adding a second row with an equal Name
                // throws a ConstraintException whatever its Application.
                PrimaryKey = new DataColumn[] { name };
            }

            public ListsVariablesRow NewListsVariablesRow()
            {
                return (ListsVariablesRow)NewRow();
            }

            protected override Type GetRowType()
            {
                return typeof(ListsVariablesRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ListsVariablesRow(builder);
            }
        }
        #endregion

        #region Rows
        public class NamedListRow : DataRow, INamedList
        {
            internal NamedListRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Application
            {
                // as string turns DBNull into null, so an unset Application reads as null instead
                // of throwing.
                get { return this["Application"] as string; }
                set { this["Application"] = value; }
            }

            public Guid ID
            {
                // The unboxing cast throws InvalidCastException while ID is still DBNull, so ID
                // must be set before it is read.
                get { return (Guid)this["ID"]; }
                set { this["ID"] = value; }
            }

            public string Name
            {
                get { return this["Name"] as string; }
                set { this["Name"] = value; }
            }

            public string Owner
            {
                get { return this["Owner"] as string; }
                set { this["Owner"] = value; }
            }

            /// <summary>
            /// The item rows of this list, through the relation NamedList_ListItems.
            /// </summary>
            public IList Items
            {
                // GetChildRows returns a DataRow array. Seen as an IList it is a fixed-size
                // snapshot: Add throws NotSupportedException, and items saved later do not appear
                // in it.
                get { return GetChildRows("NamedList_ListItems"); }
            }
        }

        public class ListItemsRow : DataRow, IListItem
        {
            internal ListItemsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Application
            {
                get { return this["Application"] as string; }
                set { this["Application"] = value; }
            }

            public Guid ID
            {
                get { return (Guid)this["ID"]; }
                set { this["ID"] = value; }
            }

            public int Ordinal
            {
                // Like ID, an Ordinal that is still DBNull throws when read.
                get { return (int)this["Ordinal"]; }
                set { this["Ordinal"] = value; }
            }

            /// <summary>
            /// The list row whose ID this item's ParentID holds.
            /// </summary>
            public NamedListRow Parent
            {
                // Returns null when no list row holds this item's ParentID.
                get { return (NamedListRow)GetParentRow("NamedList_ListItems"); }
                // Writes the list's ID into ParentID through the named relation, which is looked
                // up on the set that owns this row's table.
                set { SetParentRow(value, Table.DataSet.Relations["NamedList_ListItems"]); }
            }

            INamedList IListItem.Parent
            {
                get { return Parent; }
                // Any INamedList other than a NamedListRow makes this cast throw
                // InvalidCastException.
                set { Parent = (NamedListRow)value; }
            }
        }

        public class ListsVariablesRow : DataRow
        {
            internal ListsVariablesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Application
            {
                get { return this["Application"] as string; }
                set { this["Application"] = value; }
            }

            public string Name
            {
                get { return this["Name"] as string; }
                set { this["Name"] = value; }
            }

            public string Value
            {
                get { return this["Value"] as string; }
                set { this["Value"] = value; }
            }
        }
        #endregion
    }
}
