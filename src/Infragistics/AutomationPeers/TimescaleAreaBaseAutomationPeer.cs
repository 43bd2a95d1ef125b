using System.Linq;

namespace Infragistics.AutomationPeers
{
    using System.Windows.Automation.Peers;
    using Infragistics.Controls.Primitives;
    using Infragistics.Controls.Schedules.Primitives;

    #region TimescaleAreaBaseAutomationPeer (class)
    /// <summary>
    /// Automation Peer Class for TimescaleAreaPanel Class
    /// </summary>
    public class TimescaleAreaBaseAutomationPeer : FrameworkElementAutomationPeer
    {
        #region Member Variables

        ScrollInfoAutomationProvider _scrollProvider;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the TimescaleAreaPanelAutomationPeer class
        /// </summary>
        /// <param name="owner">Instance of an UIElement class</param>
        public TimescaleAreaBaseAutomationPeer(TimescaleAreaBase owner)
            : base(owner)
        {
        }
        #endregion //Constructor

        #region Base Class Overrides

        #region GetAutomationControlTypeCore

        /// <summary>
        /// Called to check content control type
        /// </summary>
        /// <returns>
        /// Returns the custom control type
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
        #endregion //GetAutomationControlTypeCore

        #region GetClassNameCore

        /// <summary>
        /// Gets the name of the class
        /// </summary>
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }
        #endregion //GetClassNameCore

        #region GetPattern
        /// <summary>
        /// Gets the control pattern for the specified pattern interface.
        /// </summary>
        /// <param name="patternInterface">A value from the <see cref="T:System.Windows.Automation.Peers.PatternInterface"/> enumeration.</param>
        /// <returns>
        /// The object that supports the specified pattern, or null if unsupported.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {


            if (patternInterface == PatternInterface.Scroll)
            {
                this.ScrollProvider.UpdateAutomationInfo();
                return this.ScrollProvider;   
            }

            return base.GetPattern(patternInterface);
        } 
        #endregion GetPattern

        #endregion //Base Class Overrides

        #region Properties

        #region Private Properties

        #region ScrollProvider
        /// <summary>
        /// Gets the automation interface used for the IScroll Provider pattern provider
        /// </summary>
        private ScrollInfoAutomationProvider ScrollProvider
        {
            get
            {
                if (_scrollProvider == null)
                {
                    var panel = this.Owner as TimescaleAreaBase;
                    var horizontalScrollInfo = panel.TimescaleManager != null ? panel.TimescaleManager.ScrollInfo : null;
                    ScrollInfo verticalScrollInfo = panel.VerticalScrollInfo;
                    _scrollProvider = new ScrollInfoAutomationProvider(this, horizontalScrollInfo, verticalScrollInfo);
                }

                return _scrollProvider;
            }
        }

        #endregion //ScrollProvider

        #endregion //Private Properties	

        #endregion //Properties
    } 
    #endregion //TimescaleAreaBaseAutomationPeer	(class)
}
