/*
 * Base for timescale layers whose elements follow the area's visible bands. One listener watches
 * the area, and when the area's TimescaleData changes the visible band list is read again. The
 * same listener moves from the old band list to the new one, and measure is invalidated. Dispose
 * detaches the listener from the area and the list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
    // this parent class is used to share the _itemsListener
    internal abstract class TimescaleIntervalBasedGenerator : ElementLayer<TimescaleAreaBase>
    {
        #region Member Variables
        
        /// <summary>
        /// Exposed to subclasses through SubObjectListener, so they can attach it to further
        /// objects and receive those changes in OnSubObjectPropertyChanged.
        /// </summary>
        private PropertyChangeListener<TimescaleIntervalBasedGenerator> _itemsListener;
        private IList<TimescaleBandData> _visibleBands;

        #endregion //Member Variables

        #region Constructor

        protected TimescaleIntervalBasedGenerator(TimescaleAreaBase area, ElementLayerInfo layerInfo)
            : base(area, new XamlElementLayerView<TimescaleAreaBase>(), layerInfo)
        {
            _itemsListener = new PropertyChangeListener<TimescaleIntervalBasedGenerator>(this, OnSubObjectPropertyChanged, false);
            area.AddListener(_itemsListener, true);
            // Reads the bands once at construction, since the listener only reports later
            // TimescaleData changes.
            VerifyVisibleBands();
        }
        #endregion //Constructor	
    
        #region Base class Override
        public override void Dispose()
        {
            base.Dispose();

            TimescaleAreaBase area = ViewModel;

            area.RemoveListener(_itemsListener);
            // Setting null through the property also takes the listener off the current band list.
            this.VisibleBands = null;
        }
        #endregion

        #region Properties
        protected IPropertyChangeListener SubObjectListener
        {
            get { return _itemsListener; }
        }

        internal IList<TimescaleBandData> VisibleBands
        {
            get
            {
                return _visibleBands;
            }
            set
            {
                // Compares references: assigning the same list again does nothing and triggers no
                // measure.
                if (value != _visibleBands)
                {
                    // The field is passed by reference, so the helper updates it while it swaps
                    // the listener between the old and new lists.
                    ScheduleUtilities.ManageListenerHelperObj(ref _visibleBands, value, _itemsListener, true);
                    this.InvalidateMeasure();
                }
            }
        }
        #endregion //Properties



        #region Methods
        /// <summary>
        /// Overrides should call this base; otherwise TimescaleData changes no longer refresh
        /// VisibleBands.
        /// </summary>
        protected virtual void OnSubObjectPropertyChanged(object dataItem, string propertyName, object extraInfo)
        {
            if (dataItem is TimescaleAreaBase)
            {
                if (propertyName == "TimescaleData")
                {
                    VerifyVisibleBands();
                }
            }
        }

        private static void OnSubObjectPropertyChanged(TimescaleIntervalBasedGenerator owner, object dataItem, string propertyName, object extraInfo)
        {
            owner.OnSubObjectPropertyChanged(dataItem, propertyName, extraInfo);
        }

        private void VerifyVisibleBands()
        {
            var timescaleData = ViewModel.TimescaleData;
            // A null TimescaleData leaves the layer with no bands.
            this.VisibleBands = timescaleData != null
                ? timescaleData.VisibleBands
                : null;
        }
        #endregion //Methods
    }
}
