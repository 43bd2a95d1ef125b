using System.Windows.Automation.Peers;
using Infragistics.Controls.Schedules;

namespace Infragistics.AutomationPeers
{
    #region XamGanttAutomationPeer (class)
    /// <summary>
    /// Automation Peer Class for XamGantt Class
    /// </summary>
    public class XamGanttAutomationPeer : FrameworkElementAutomationPeer
    {
        #region Constructors


        /// <summary>
        /// Initializes a new instance of the XamGanttAutomationPeer class.
        /// </summary>
        /// <param name="owner">Instance of an UIElement class</param>
        public XamGanttAutomationPeer(XamGantt owner)
            : base(owner)
        {
        }
        #endregion //Constructors

        #region Base Class Overrides

        #region GetAutomationControlTypeCore
        /// <summary>
        ///  Called to get the control type
        /// </summary>
        /// <returns>
        /// The type of the control
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
        #endregion //GetAutomationControlTypeCore

        #region GetClassNameCore
        /// <summary>
        /// Returns the appropriate class name
        /// </summary>
        /// <returns>Name of the class</returns>
        protected override string GetClassNameCore()
        {
            return "XamGantt";
        }
        #endregion //GetClassNameCore

        #endregion //Base Class Overrides
    } 
    #endregion //XamGanttAutomationPeer
}
