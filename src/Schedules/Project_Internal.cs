/*
 * Lets outside listeners join or leave the list that receives all of the project's change
 * notifications.
 */
using System.Collections.Generic;

namespace Infragistics.Controls.Schedules
{
    using System.Windows;
    /// <summary>
    /// Represents a project definition and model containing task and resource information.
    /// </summary>
    partial class Project
    {
        #region ITypedSupportPropertyChangeNotifications<object,string> Members
        
        /// <summary>
        /// Goes into the same list the property callbacks notify; useWeakReference is passed on
        /// unchanged.
        /// </summary>
        void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
        {
            this._listeners.Add(listener, useWeakReference);
        }

        /// <summary>
        /// Removes a listener previously added through AddListener.
        /// </summary>
        void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
        {
            this._listeners.Remove(listener);
        }

        #endregion ITypedSupportPropertyChangeNotifications<object,string> Members
    }
}
