/*
 * Base class for the drag handles on task bars. Each handle has a current area type, takes its
 * cursor from that type, and is enabled only when that type falls within the allowed types
 * published by the enclosing task presenter. The allowed types reach it through a private
 * dependency property that is bound once, when the template is first applied. A change on either
 * side reruns the enabled check, which does nothing until that first template has been applied.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Infragistics.AutomationPeers;
using Infragistics.Controls.Primitives;
using System.Windows.Data;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Defines the base class for the task drag area.
    /// </summary>
    public abstract class GanttTaskDragAreaBase : Control
    {
        #region Member Variables

        /// <summary>
        /// Guards the one-time template setup and holds back cursor and enabled updates until that
        /// setup has run.
        /// </summary>
        private bool _hasAppliedTemplate;
        private AllowedGanttTaskDragAreaTypes _currentAreaType;
        private CustomCursorHelper _cursorHelper;

        #endregion // Member Variables

        #region Constructor
        /// <summary>
        /// Internal, so only types in this assembly can derive; the cursor helper is created once
        /// per handle.
        /// </summary>
        internal GanttTaskDragAreaBase()
        {
            _cursorHelper = new CustomCursorHelper(this, true);
        }

        #endregion // Constructor

        #region Overrides

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GanttTaskDragAreaBaseAutomationPeer(this);
        }


        #region OnApplyTemplate
        /// <summary>
        /// Called after the template has been applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Runs only once; a template applied later does not rebind to a different presenter.
            if (false == _hasAppliedTemplate)
            {
                // initialize the cursor being used
                GanttCursors.InitializeCursorHelper(_currentAreaType, _cursorHelper);

                GanttTaskPresenterBase presenter = PresentationUtilities.GetVisualAncestor<GanttTaskPresenterBase>(this);

                // the presenter might not be there
                if (presenter != null)
                {
                    // The binding keeps the value in step with the presenter; without a presenter,
                    // the value falls back to the default of None.
                    this.SetBinding(AllowedDragAreaTypesProperty, new Binding("AllowedDragAreaTypes") { Source = presenter });
                }
                else
                {
                    this.ClearValue(AllowedDragAreaTypesProperty);
                }

                _hasAppliedTemplate = true;

                this.VerifyIsEnabled();
            }
        }
        #endregion // OnApplyTemplate

        #endregion // Overrides

        #region Properties

        internal AllowedGanttTaskDragAreaTypes CurrentAreaType
        {
            get { return _currentAreaType; }
            // Before the template is applied, only the field changes, and OnApplyTemplate picks up
            // the value.
            set
            {
                if (value != _currentAreaType)
                {
                    _currentAreaType = value;

                    if (_hasAppliedTemplate)
                    {
                        GanttCursors.InitializeCursorHelper(_currentAreaType, _cursorHelper);
                    }

                    this.VerifyIsEnabled();
                }
            }
        }

        #endregion // Properties

        #region Private Members

        #region DependencyProperties

        /// <summary>
        /// Private and used only as a binding target for the presenter's allowed types.
        /// </summary>
        private static readonly DependencyProperty AllowedDragAreaTypesProperty = DependencyPropertyUtilities.Register("AllowedDragAreaTypes",
            typeof(AllowedGanttTaskDragAreaTypes), typeof(GanttTaskDragAreaBase),
            DependencyPropertyUtilities.CreateMetadata(AllowedGanttTaskDragAreaTypes.None, OnAllowedDragAreaTypesChanged));

        #endregion DependencyProperties

        #region NOT REAL PROPERTIES

        private static void OnAllowedDragAreaTypesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GanttTaskDragAreaBase instance = (GanttTaskDragAreaBase)d;
            instance.VerifyIsEnabled();
        }

        private AllowedGanttTaskDragAreaTypes AllowedDragAreaTypes
        {
            get { return (AllowedGanttTaskDragAreaTypes)GetValue(AllowedDragAreaTypesProperty); }
            set { this.SetValue(AllowedDragAreaTypesProperty, value); }
        }
        #endregion NOT REAL PROPERTIES
        
        #region Methods

        #region VerifyIsEnabled

        private void VerifyIsEnabled()
        {
            // these should still be visible on hover and such they just are
            // disabled from initiating a drag.
            //
            if (false == _hasAppliedTemplate)
                return;

            // disable ourselves if we're not allowed based on the 'AllowedDragAreaTypes' property.
            var currentType = _currentAreaType;

            var allowedAreaTypes = this.AllowedDragAreaTypes;

            // Enabled only when every flag of the current type is also allowed. Example: a current
            // type with two flags, checked against an allowed set holding one of them, gives
            // false; a current type of zero always gives true.
            bool isEnabled = ((currentType & allowedAreaTypes) == currentType);

            // Hit testing and IsEnabled always follow the same value.
            this.SetValue(IsHitTestVisibleProperty, KnownBoxes.FromValue(isEnabled));
            this.SetValue(IsEnabledProperty, KnownBoxes.FromValue(isEnabled));
        }
        #endregion //VerifyIsEnabled

        #endregion //Methods

        #endregion Private Members
    }
}
