using System;
using System.Collections;

namespace Telerik.Lists
{
    /// <summary>
    /// A named list as the providers hand it out.
    /// </summary>
    public interface INamedList
    {
        Guid ID { get; }

        /// <summary>
        /// The list's items.
        /// </summary>
        IList Items { get; }
    }
}
