// Stand-in for the maker's schedule core library: the factory a ViewList uses to turn data items into view items. Written from its callers in src/.
namespace Infragistics
{
	/// <summary>Creates (or returns the existing) view item for a data item of a source list.</summary>
	public interface IViewItemFactory<TViewItem> where TViewItem : class
	{
		/// <summary>Returns the view item for the data item, creating it the first time.</summary>
		TViewItem CreateViewItem(object dataItem);
	}
}
