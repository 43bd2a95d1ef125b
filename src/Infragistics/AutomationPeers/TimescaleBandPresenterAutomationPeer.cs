using System.Windows.Automation.Peers;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.AutomationPeers
{
    #region TimescaleBandPresenterAutomationPeer (class) 
    /// <summary>
    /// Automation Peer Class for TimescaleBandPresenter Class
    /// </summary>
    public class TimescaleBandPresenterAutomationPeer : FrameworkElementAutomationPeer
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the TimescaleBandPresenterAutomationPeer class
        /// </summary>
        /// <param name="owner">Instance of an UIElement class</param>
        public TimescaleBandPresenterAutomationPeer(TimescaleBandPresenter owner)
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
            return "TimescaleBandPresenter";
        }
        #endregion //GetClassNameCore

        #region GetNameCore
        /// <summary>
        /// Name for the Band Presenter element can not be blank
        /// </summary>
        /// <returns>
        /// The automation control group name otherwise returns the Band.ToString 
        /// </returns>
        protected override string GetNameCore()
        {
            string name = base.GetNameCore();

            if (string.IsNullOrEmpty(name))
            {
                TimescaleBandPresenter presenter = this.Owner as TimescaleBandPresenter;
                TimescaleBandData data = presenter.BandData;
                if (data != null)
                {
                    name = data.Band.ToString();
                }
            }

            return name;

        }
        #endregion //GetNameCore

        #endregion //Base Class Overrides
    }
    #endregion //TimescaleBandPresenterAutomationPeer (class)
}
