using System.Windows.Automation.Peers;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.AutomationPeers
{
    #region TimescaleHeaderPresenterAutomationPeer (class)
    /// <summary>
    /// Automation Peer Class for TimescaleHeaderPresenter Class
    /// </summary>
    public class TimescaleHeaderPresenterAutomationPeer : FrameworkElementAutomationPeer
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the TimescaleHeaderPresenterAutomationPeer class
        /// </summary>
        /// <param name="owner">Instance of an UIElement class</param>
        public TimescaleHeaderPresenterAutomationPeer(TimescaleHeaderPresenter owner)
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
            return "TimescaleHeaderPresenter";
        }
        #endregion //GetClassNameCore

        #endregion //Base Class Overrides
    }
    #endregion //TimescaleHeaderPresenterAutomationPeer 
}
