using System;

namespace Telerik.Lists
{
    /// <summary>
    /// An item of a named list.
    /// </summary>
    public interface IListItem
    {
        Guid ID { get; }

        INamedList Parent { get; set; }

        /// <summary>
        /// The item's place in its list, counted from 0.
        /// </summary>
        int Ordinal { get; set; }
    }
}
