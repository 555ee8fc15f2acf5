/*
 * Adds hand-written rules to the persisted list item. Setting content records whether it holds
 * dynamic links, and a flag that was never stored is computed on first read. Deleting an item
 * closes the gap in its siblings' ordinals.
 */
using System.Runtime.CompilerServices;
using Nolics.ORMapper.Base;
using System.ComponentModel;



namespace Telerik.Lists.PersistentObjects
{
	[DataSource]
	[NObject(TableName="sf_lst_ListItem")]
	public partial class ListItem : IListItem, IOdbEventDelete, IOdbClass, IOdbView, INotifyPropertyChanged
	{
		public string Content
		{
			get
			{
				return ContentImpl;
			}
			set
			{
				// The flag is derived before the content is stored, so it matches any content
				// written through this property.
				HasDynamicLinksImpl = Telerik.Cms.Web.LinkParser.ContainsDynamicLinks(value);
				ContentImpl = value;
			}
		}

		public bool HasDynamicLinks
		{
			get
			{
				if (HasDynamicLinksImpl != null)
					return HasDynamicLinksImpl.Value;

				// The flag is computed and committed in a fresh transaction. The item is taken out
				// of any current transaction meanwhile and rejoined afterwards.
				Transaction outer = ((IOdbClass)this).CurrentTransaction;
				if (outer != null)
					outer.Leave(this);

				Transaction inner = new Transaction();
				inner.Join(this);
				HasDynamicLinksImpl = Telerik.Cms.Web.LinkParser.ContainsDynamicLinks(ContentImpl);
				inner.Commit();

				if (outer != null)
					outer.Join(this);

				return HasDynamicLinksImpl.Value;
			}
		}

		#region IListItem Members

		INamedList IListItem.Parent
		{
			get
			{
				return Parent;
			}
			set
			{
				Parent = (NamedList)value;
			}
		}

		#endregion

		#region IEventDeleted Members

		public void DeleteObject()
		{
			foreach (ListItem item in Parent.Items)
			{
				// Deleting ordinal 2 from items 0..4 moves 3 and 4 down to 2 and 3.
				if (item.Ordinal > Ordinal )
				{
					((IOdbClass)this).CurrentTransaction.Join(item);
					item.Ordinal -= 1;
				}
			}
		}

		#endregion
	}
}
