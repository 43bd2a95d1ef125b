using System.Windows.Automation.Peers;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.AutomationPeers
{
    #region TimescaleIntervalPresenterAutomationPeer (class)
    /// <summary>
    /// Automation Peer Class for TimescaleIntervalPresenter Class 
    /// </summary>
    public class TimescaleIntervalPresenterAutomationPeer : FrameworkElementAutomationPeer
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the TimescaleIntervalPresenterAutomationPeer class
        /// </summary>
        /// <param name="owner">Instance of an UIElement class</param>
        public TimescaleIntervalPresenterAutomationPeer(TimescaleIntervalPresenter owner)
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
            return "TimescaleIntervalPresenter";
        } 
        #endregion //GetClassNameCore

        #region GetNameCore
        /// <summary>
        /// Name for the Interval Presenter element can not be blank
        /// </summary>
        /// <returns>
        /// The automation control group name otherwise returns the IntervalInfo.ToolTipText 
        /// </returns>
        protected override string GetNameCore()
        {
            string name = base.GetNameCore();

            if (string.IsNullOrEmpty(name))
            {
                TimescaleIntervalPresenter presenter = this.Owner as TimescaleIntervalPresenter;
                name = presenter.IntervalInfo.ToolTipText;
            }

            return name;

        }
        #endregion //GetNameCore
    
        #endregion //Base Class Overrides
    }
    #endregion //TimescaleIntervalPresenterAutomationPeer (class)
}
