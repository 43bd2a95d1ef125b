/*
 * Holds the data item that a row's expansion state is read from, and leaves expansion, indicator
 * visibility and indent depth to subclasses. Setting a different DataItem calls OnDataItemChanged
 * first and then raises "Version", so listeners can refresh.
 */
namespace Infragistics.Controls.Schedules.Primitives
{
	internal abstract class ExpandableColumnInfoProvider : PropertyChangeNotifierExtended
	{
		#region Member Vars

		private object _dataItem;

		#endregion Member Vars

		#region Properties

		public object DataItem
		{
			get { return _dataItem; }
			set
			{
				if (value != _dataItem)
				{
					object oldValue = _dataItem;
					_dataItem = value;
					this.OnDataItemChanged(oldValue, value);
					this.DirtyState();
				}
			}
		}

		protected internal abstract bool IsExpanded { get; set; }
		protected internal abstract bool IsExpansionIndicatorVisible { get; }

		protected abstract void OnDataItemChanged(object oldValue, object newValue);

		#endregion Properties

		#region Methods

		protected internal abstract int GetIndentLevel();

		protected void DirtyState()
		{
			// Listeners key on this name: the indent panel in ExpandableTextColumnContentProvider
			// re-measures when it arrives.
			this.OnPropertyChanged("Version");
		}

		#endregion Methods
	}
}
