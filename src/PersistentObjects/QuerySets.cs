using Nolics.ORMapper.Base;

namespace Telerik.Lists.PersistentObjects
{
	/// <summary>
	/// The Query class specifies query options and stores the result
	/// </summary>
	public class ListItems : Query<ListItem>
	{
		public ListItems()
		{
		}
	}

	/// <summary>
	/// The Query class specifies query options and stores the result
	/// </summary>
	public class ListItemByOrdinal : Query<ListItem>
	{
		public ListItemByOrdinal()
		{
		}
	}
	
	/// <summary>
	/// The Query class specifies query options and stores the result
	/// </summary>
	public class NamedLists : Query<NamedList>
	{
		public NamedLists()
		{
		}
	}
}
