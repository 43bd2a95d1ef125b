/*
 * Measures templated elements off screen and reports each one's width and height to a callback,
 * under ids chosen by the caller. MeasureHelper wraps every tracked element in a
 * TemplateItemSizeChangeHelper and places the element on a MeasurePanel once one is assigned.
 * Elements tracked before a panel exists are added when Panel is set, and they are moved across
 * when the panel changes. After each measure pass the panel raises AfterMeasure, and the helper
 * compares every element's DesiredSize with the last extent cached for its id, calling the action
 * only on a change. SizeChanged events report through the same OnExtentChanged path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Primitives
{
    internal class MeasureHelper
    {
        #region Private Members

        // Extent changed action
        private Action<object, double> _extentChangedAction;

        // List of templated items that are tracked as we cannot be sure of the times they would be added 
        // to the visual tree.
        private List<TemplateItemSizeChangeHelper> _templateItems;

        // The measure panel on which the different content is present for tracking measurement changes.
        private MeasurePanel _measurePanel;

        // Dictionary containing the a value of the extent of the content of the different ids 
        private Dictionary<object, double> _templateItemExtent;

        #endregion //Private Members

        #region Constructors

        /// <summary>
        /// The action receives the id and the new extent; passing null throws from the validation
        /// call.
        /// </summary>
        public MeasureHelper(Action<object, double> extentChangedAction)
        {
            CoreUtilities.ValidateNotNull(extentChangedAction, "extentChangedAction");

            this._extentChangedAction = extentChangedAction;
            this._templateItemExtent = new Dictionary<object, double>();
            this._templateItems = new List<TemplateItemSizeChangeHelper>();
        }
        #endregion //Constructors

        #region Internal Members

        // Property to get or set the measure panel instance
        internal MeasurePanel Panel
        {
            get { return _measurePanel; }

            set
            {
                // Elements are removed from the old panel before being added to the new one,
                // because a WPF element can have only one visual parent and Children.Add would
                // throw otherwise.
                if (this._measurePanel != value)
                {
                    if (this._measurePanel != null)
                    {
                        this._measurePanel.AfterMeasure -= OnAfterPanelMeasure;

                        for (int i = 0; i < _templateItems.Count; i++)
                        {
                            this._measurePanel.Children.Remove(_templateItems[i].Source);
                        }
                    }

                    this._measurePanel = value;

                    if (this._measurePanel != null)
                    {
                        this._measurePanel.AfterMeasure += OnAfterPanelMeasure;

                        for (int i = 0; i < _templateItems.Count; i++)
                        {
                            this._measurePanel.Children.Add(_templateItems[i].Source);
                        }
                    }
                }
            }
        }

        // Property to get the count of the items added to the measure helper.
        public int TemplateItemCount
        {
            get { return this._templateItems.Count; }
        }

        // Method to remove an element from the measure helper.
        public void Remove(FrameworkElement element)
        {
            // Loops backwards so that RemoveAt does not skip the next entry, and removes every
            // entry for the element. Dropping its cached extents means a later element that uses
            // the same ids is always reported afresh.
            for (int i = _templateItems.Count - 1; i >= 0; i--)
            {
                TemplateItemSizeChangeHelper helper = _templateItems[i];

                if (helper.Source == element)
                {
                    _templateItems.RemoveAt(i);
                    helper.Release();

                    if (this._measurePanel != null)
                    {
                        this._measurePanel.Children.Remove(element);
                    }

                    if (helper.WidthId != null)
                    {
                        this._templateItemExtent.Remove(helper.WidthId);
                    }

                    if (helper.HeightId != null)
                    {
                        this._templateItemExtent.Remove(helper.HeightId);
                    }
                }
            }
        }

        // Method to remove all the items currently added to the measure helper.
        public void RemoveAll(bool clearCachedValues)
        {
            // Takes a snapshot, then clears the list before releasing entries. When
            // clearCachedValues is false, the last extents survive, so elements tracked again
            // under the same ids raise nothing if their size is unchanged.
            TemplateItemSizeChangeHelper[] templateItems = this._templateItems.ToArray();
            this._templateItems.Clear();
            if (clearCachedValues)
                this._templateItemExtent.Clear();

            foreach (TemplateItemSizeChangeHelper helper in templateItems)
            {
                // Unhooks SizeChanged so a removed element no longer reports.
                helper.Release();
                if (this._measurePanel != null)
                {
                    this._measurePanel.Children.Remove(helper.Source);
                }
            }
        }

        // Method to track the measurement of an element that is added to the measure helper.
        public void TrackTemplateItem(FrameworkElement fe, object widthId, object heightId)
        {
            // Either id may be null to skip that dimension. The element joins the panel now if one
            // exists, otherwise when Panel is next set.
            TemplateItemSizeChangeHelper helper = new TemplateItemSizeChangeHelper(fe, widthId, heightId, this);
            this._templateItems.Add(helper);

            if (this._measurePanel != null)
            {
                this._measurePanel.Children.Add(fe);
            }
        }

        // Method that is called when the measurement of the children is finished.
        // The method checks if there were any changes in the measurement of the content and then invokes the action
        // if any such change is found to update the caller of the extent changes.
        private void OnAfterPanelMeasure(object sender, EventArgs e)
        {
            foreach (TemplateItemSizeChangeHelper helper in this._templateItems)
            {
                // DesiredSize here comes from the panel's measure with unlimited space, so it is
                // the element's natural size.
                Size desiredSize = helper.Source.DesiredSize;

                if (helper.WidthId != null)
                {
                    double oldExtent;
                    // An id seen for the first time is always reported. For example, a cached 120
                    // against a desired width of 80 reports 80 and caches it, while a near-equal
                    // value by AreClose reports nothing.
                    if (!this._templateItemExtent.TryGetValue(helper.WidthId, out oldExtent) || !CoreUtilities.AreClose(oldExtent, desiredSize.Width))
                    {
                        this.OnExtentChanged(helper.WidthId, desiredSize.Width);
                    }
                }

                if (helper.HeightId != null)
                {
                    double oldExtent;
                    if (!this._templateItemExtent.TryGetValue(helper.HeightId, out oldExtent) || !CoreUtilities.AreClose(oldExtent, desiredSize.Height))
                    {
                        this.OnExtentChanged(helper.HeightId, desiredSize.Height);
                    }

                }
            }
        }

        // Method to store the new extent value and invoke the extent changed action to inform the caller
        // of the change in the extent value.
        private void OnExtentChanged(object id, double extent)
        {
            // The cache is updated before the callback runs, so a callback that causes another
            // measure pass finds the new value and does not report it again.
            this._templateItemExtent[id] = extent;
            this._extentChangedAction(id, extent);
        }
        #endregion //Internal Members

        #region TemplateItemSizeChangedHelper

        // Private class to track the size changes that take place on the elements added to the measure helper.
        private class TemplateItemSizeChangeHelper
        {
            #region Private Members

            // Private memebers
            private object _widthId;
            private object _heightId;
            private MeasureHelper _owner;
            private FrameworkElement _source;
            #endregion //Private Members

            #region Constructors

            internal TemplateItemSizeChangeHelper(FrameworkElement fe, object widthId, object heightId, MeasureHelper owner)
            {
                this._owner = owner;
                this._widthId = widthId;
                this._heightId = heightId;
                this._source = fe;

                // The subscription holds until Release; Release is called from RemoveAll.
                fe.SizeChanged += OnSizeChanged;
            }
            #endregion //Constructors

            #region Internal Members

            // Property to get the heightId
            internal object HeightId
            {
                get { return this._heightId; }
            }

            // Property to get the Source element
            internal FrameworkElement Source
            {
                get { return this._source; }
            }

            // Property to get the widthId
            internal object WidthId
            {
                get { return this._widthId; }
            }

            // Handler for the size changed event of the element.
            // The handler notifies the measure helper whenever the element changes.
            private void OnSizeChanged(object sender, SizeChangedEventArgs e)
            {
                // Reports the new size directly, without the AreClose comparison; SizeChanged
                // fires only when the arranged size changes, and MeasurePanel arranges each child
                // at its desired size.
                if (this._widthId != null)
                {
                    this._owner.OnExtentChanged(this._widthId, e.NewSize.Width);
                }

                if (this._heightId != null)
                {
                    this._owner.OnExtentChanged(this._heightId, e.NewSize.Height);
                }
            }

            // Release method to remove any hooks being done on the source element.
            internal void Release()
            {
                this._source.SizeChanged -= OnSizeChanged;
            }

            #endregion //Internal Members
        }
        #endregion //TemplateItemSizeChangedHelper
    }

    // A panel used to perform measurements.  It is not intended to be contained in the visual tree.
    internal class MeasurePanel : Panel
    {
        private EventHandler _afterMeasure;

        /// <summary>
        /// Sizes the panel to zero, turns off hit testing, shifts it 1000 units up and to the left
        /// and clips it. These steps keep measured children from taking space, receiving input or
        /// showing on screen.
        /// </summary>
        internal MeasurePanel()
        {
            this.Width = 0;
            this.Height = 0;

            this.IsHitTestVisible = false;
            this.RenderTransform = new TranslateTransform() { X = -1000, Y = -1000 };
            this.Clip = new RectangleGeometry();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in this.Children)
            {
                if (child != null)
                {
                    // Each child is arranged at the origin at exactly its desired size, so its
                    // rendered size matches what was measured.
                    Rect r = new Rect(0, 0, child.DesiredSize.Width, child.DesiredSize.Height);

                    child.Arrange(r);
                }
            }

            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Unlimited space lets every child report its natural size, whatever size the parent
            // offers the panel.
            Size available = new Size(Double.PositiveInfinity, Double.PositiveInfinity);

            foreach (UIElement child in this.Children)
            {
                if (child != null)
                {
                    child.Measure(available);
                }
            }

            {
                // Raised after every child has been measured, still inside the panel's measure
                // pass; this is what drives MeasureHelper's comparison.
                EventHandler handler = this._afterMeasure;
                if (handler != null) { handler(this, EventArgs.Empty); }
            }

            // The panel asks for no space, so it adds nothing to its parent's layout.
            return new Size();
        }

        #region AfterMeasure

        internal event EventHandler AfterMeasure
        {
            // Same lock-free compare-exchange retry loop as used for the collection's
            // CollectionChanged event.
            add
            {
                EventHandler initialValue, comparand;
                do
                {
                    initialValue = this._afterMeasure;
                    EventHandler newValue = (EventHandler)Delegate.Combine(comparand = initialValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange(ref this._afterMeasure, newValue, comparand);
                } while (initialValue != comparand);
            }
            remove
            {
                EventHandler initialValue, comparand;
                do
                {
                    initialValue = this._afterMeasure;
                    EventHandler newValue = (EventHandler)Delegate.Remove(comparand = initialValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange(ref this._afterMeasure, newValue, comparand);
                } while (initialValue != comparand);
            }
        }

        #endregion //AfterMeasure

        #region OnCreateAutomationPeer

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MeasurePanelAutomationPeer(this);
        }
        #endregion //OnCreateAutomationPeer

        #region MeasurePanelAutomationPeer

        private class MeasurePanelAutomationPeer : FrameworkElementAutomationPeer
        {
            #region Constructor

            internal MeasurePanelAutomationPeer(MeasurePanel owner)
                : base(owner) { }
            #endregion //Constructor

            #region Base Class Overrides

            #region GetChildrenCore

            /// <summary>
            /// The panel exposes no children to UI Automation and always reports itself as off
            /// screen, keeping measurement content out of the accessibility tree.
            /// </summary>
            protected override List<AutomationPeer> GetChildrenCore()
            {
                return new List<AutomationPeer>();
            }
            #endregion //GetChildrenCore 
        
            #region IsOffscreenCore

            protected override bool IsOffscreenCore()
            {
                return true;
            }
            #endregion //IsOffscreenCore

            #endregion //Base Class Overrides
        }
        #endregion //MeasurePanelAutomationPeer
    }
}
