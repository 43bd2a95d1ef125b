/*
 * Keeps one recycled row presenter per visible Gantt row and lays the presenters out as horizontal
 * bands across the timescale area. One property-change listener watches both the visible-rows list
 * and the timescale area. Row position changes and collection changes trigger a new measure, while
 * a change of the task under the mouse only triggers a new arrange. Measure attaches presenters
 * that have no element yet, so arrange skips items that are still unattached. Dispose unhooks the
 * listener from both sources and empties the wrapper.
 */
using Infragistics.Collections;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Primitives;
using System.Windows;
using Infragistics;
using System.Windows.Automation.Peers;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	internal class GanttRowBackgroundGenerator : ElementLayer<TimescaleAreaBase>
	{
		
		private PropertyChangeListener<GanttRowBackgroundGenerator> _itemsListener;
		private RecyclingListWrapper<GanttRow, GanttRowPresenter> _items;
		public GanttRowBackgroundGenerator(GanttTimescaleArea ganttArea, ElementLayerInfo layerInfo)
			: base(ganttArea, new XamlElementLayerView<TimescaleAreaBase>(), layerInfo)
		{
			
			_itemsListener =
                new PropertyChangeListener<GanttRowBackgroundGenerator>(this, OnSubObjectPropertyChanged, false);
			ganttArea.VisibleRowsManager.VisibleRows.AddListener(_itemsListener, true);
			// The wrapper pairs each visible GanttRow with a presenter, and AttachContainer and
			// DetachContainer set and clear the presenter's Row.
			_items = new RecyclingListWrapper<GanttRow, GanttRowPresenter>(null, AttachContainer, DetachContainer);
			_items.Initialize(ganttArea.VisibleRowsManager.VisibleRows);

			ganttArea.AddListener(_itemsListener, true);
		}

		protected internal override Rect ArrangeOverride(Size finalSize)
		{
			Rect extent = new Rect(0, 0, finalSize.Width, finalSize.Height);

			// Y carries over between iterations, so a row without a Position is placed directly
			// after the row arranged before it.
			Rect itemRect = new Rect(0, 0, finalSize.Width, 0);
			var taskRowUnderMouse = ((GanttTimescaleArea)this.ViewModel).TaskRowUnderMouse;
			// Items go from last to first. Example: if row 3 has Start 40 and Extent 20, and row 2
			// has no Position and a desired height of 15, row 2 lands at Y 60 with height 15.
			for (int i = _items.Count - 1; i >= 0; i--)
			{
				// Arrange recycled items
				var recyclableObject = ((ISupportRecycling)_items[i]);
				var element = recyclableObject.AttachedElement;


				if (element != null)
				{
					var row = _items.GetItem(i);

					// IsMouseOver is refreshed here as well, because a TaskRowUnderMouse change
					// only invalidates arrange, not measure.
					row.IsMouseOver = row.Task == taskRowUnderMouse;

					ItemPosition itemPos;

					if (row.Position != null)
					{
						itemPos = row.Position.Value;
						itemRect.Y = itemPos.Start;
						itemRect.Height = itemPos.Extent;
					}
					else
						itemRect.Height = element.DesiredSize.Height;

                    element.Arrange(itemRect);
                    // The returned extent grows to cover every arranged row.
                    extent.Union(itemRect);
					itemRect.Y += itemRect.Height;
				}
			}
			PanelHelper.ArrangeReleasedElements(this.ToView());

			return extent;
		}

		protected internal override Size MeasureOverride(Size availableSize)
		{
			Size allottedSize = availableSize;

			var taskRowUnderMouse = ((GanttTimescaleArea)this.ViewModel).TaskRowUnderMouse;
			for (int i = _items.Count - 1; i >= 0; i--)
			{
				var recyclableObject = ((ISupportRecycling)_items[i]);
				var element = recyclableObject.AttachedElement;

				// Get the recycled element.
				if (element == null)
				{
					// Initialize/Measure the recycled element on the first pass.
					RecyclingManager.Manager.AttachElement(recyclableObject, this.ToView());
					element = recyclableObject.AttachedElement;
				}

				if (element.Visibility != Visibility.Collapsed)
				{
					var row = _items.GetItem(i);

					row.IsMouseOver = row.Task == taskRowUnderMouse;

					var nullableItemPosition = _items.GetItem(i).Position;

					// A known Extent caps the row's height; without a Position the row may size
					// itself freely.
					allottedSize.Height = nullableItemPosition != null ? nullableItemPosition.Value.Extent : double.PositiveInfinity;

					element.Measure(allottedSize);
				}
			}

            return new Size();
		}

        public override void Dispose()
        {
            base.Dispose();

            var ganttTimescaleArea = (GanttTimescaleArea)this.ViewModel;
            ganttTimescaleArea.VisibleRowsManager.VisibleRows.RemoveListener(this._itemsListener);
            this._items.Initialize(new GanttRow[] { });

            ganttTimescaleArea.RemoveListener(this._itemsListener);
        }

		private bool AttachContainer(GanttRowPresenter presenter, GanttRow data)
		{
			presenter.Row = data;

			return false;
		}

		private void DetachContainer(GanttRowPresenter presenter, GanttRow data)
		{
			presenter.Row = null;
		}
		private void OnSubObjectPropertyChanged(object dataItem, string propertyName, object extraInfo)
		{
			if (dataItem is GanttRow)
			{
				if (propertyName == "Position")
				{
					this.InvalidateMeasure();
				}
			}
			else if (dataItem is IList<GanttRow>)
			{
				{
					// Only changes that carry NotifyCollectionChangedEventArgs remeasure; other
					// notifications from the list are ignored.
					if ((extraInfo is System.Collections.Specialized.NotifyCollectionChangedEventArgs))
					{
						this.InvalidateMeasure();
					}
				}
			}
			else if (dataItem is GanttTimescaleArea)
			{
				if (propertyName == "TaskRowUnderMouse")
				{
					this.InvalidateArrange();
				}
			}
		}

        /// <summary>
        /// Static form handed to the listener, which calls back with the owning generator; it
        /// forwards to the instance handler.
        /// </summary>
        private static void OnSubObjectPropertyChanged(GanttRowBackgroundGenerator owner, object dataItem, string propertyName, object extraInfo)
        {
            owner.OnSubObjectPropertyChanged(dataItem, propertyName, extraInfo);
        }
	}
}
