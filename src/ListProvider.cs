/*
 * Abstract contract that every list provider fills in, on top of ProviderBase's Initialize(name,
 * config). Variables, named lists and their items are all reached through it, and results come
 * back as INamedList, IListItem or an untyped IList. Callers must call Initialize once before any
 * other member.
 */
using System;
using System.Collections;
using System.Configuration.Provider;

namespace Telerik.Lists
{
    /// <summary>
    /// Base of the list providers. The host application creates the configured provider, calls
    /// Initialize(name, config) and then goes through these members for every list job.
    /// </summary>
    public abstract class ListProvider : ProviderBase
    {
        #region Properties
        /// <summary>
        /// The application whose lists, items and variables this provider works on.
        /// </summary>
        public abstract string Application { get; }
        #endregion

        #region Variables
        public abstract void SetVariable(string name, string value);
        /// <summary>
        /// In XmlProvider the overloads with and without global read and write the same value, and
        /// a missing name reads as an empty string, as its tests show.
        /// </summary>
        public abstract void SetVariable(string name, string value, bool global);
        public abstract string GetVariable(string name);
        public abstract string GetVariable(string name, bool global);
        #endregion

        #region Lists
        public abstract INamedList CreateList();
        public abstract INamedList CreateList(string name);
        public abstract void SaveList(INamedList list);
        public abstract void DeleteList(INamedList list);
        public abstract void DeleteList(Guid id);
        public abstract INamedList GetList(Guid id);
        public abstract IList GetLists();
        public abstract IList GetLists(string sortExp);
        /// <summary>
        /// In XmlProvider, from is zero-based, max 0 means no limit, and total receives the count
        /// before paging: with a, b, c, from 1 and max 1 give b, and total is 3.
        /// </summary>
        public abstract IList GetLists(int from, int max, ref int total);
        public abstract IList GetLists(int from, int max, ref int total, string sortExp);
        public abstract IList GetListsByIds(params Guid[] ids);
        #endregion

        #region Items
        public abstract IListItem CreateListItem();
        public abstract IListItem CreateListItem(Guid parentId);
        public abstract IListItem CreateListItem(INamedList parent);
        public abstract void SaveListItem(IListItem item);
        public abstract void DeleteListItem(IListItem item);
        public abstract void DeleteListItem(Guid id);
        /// <summary>
        /// An item swaps places with its neighbour; at either end the order is left as it is.
        /// XmlProvider refuses Guid.Empty with an ArgumentException.
        /// </summary>
        public abstract void MoveItemUp(Guid id);
        public abstract void MoveItemDown(Guid id);
        public abstract IListItem GetListItem(Guid id);
        public abstract IList GetListItems(Guid parentId);
        public abstract IList GetListItems(INamedList parent);
        #endregion
    }
}
