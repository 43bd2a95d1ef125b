/*
 * Shows a tooltip naming the type of a task dependency link. When the Dependency property changes,
 * the control builds a resource name from the dependency's Link value. It then binds LinkText to
 * the Value of a GanttResourceString that looks up that name, so the template can display the text
 * through LinkText. A null dependency clears LinkText back to its default.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Controls;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Schedules;
using Infragistics.Collections;
using Infragistics.Controls;
using System.Windows.Automation.Peers;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// A special view of a task dependency.
    /// </summary>
#region Infragistics Source Cleanup (Region)








#endregion // Infragistics Source Cleanup (Region)


    public class GanttTaskDependencyToolTipPresenter : Control
    {
        #region Constants

#region Infragistics Source Cleanup (Region)
#region DefaultStyleKey

#endregion
#region MemberConstants



#endregion
#region Obsolete
#endregion
#region Unobsolete

#endregion 
#endregion

        #endregion // Constants

        #region Members



        #endregion // Members

        #region Dependency Properties

#region Infragistics Source Cleanup (Region)
#region DependencyPropertyDeclarations

#endregion
#region Dependency
        /// <summary>
        /// Identifies the <see cref="Dependency"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DependencyProperty = DependencyPropertyUtilities.Register("Dependency",
            typeof(ProjectTaskDependency),
            typeof(GanttTaskDependencyToolTipPresenter),
            DependencyPropertyUtilities.CreateMetadata(null, OnDependencyChanged));


#endregion //Dependency
#region LinkText
        /// <summary>
        /// Identifies the <see cref="LinkText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LinkTextProperty = DependencyPropertyUtilities.Register("LinkText",
            typeof(string),
            typeof(GanttTaskDependencyToolTipPresenter),
            DependencyPropertyUtilities.CreateMetadata((PropertyChangedCallback)null));

#endregion // LinkText
#region Unobsolete

#endregion 
#endregion

        #endregion //Dependency Properties

        #region Constructor

#region Infragistics Source Cleanup (Region)
#region MemberVariables

#endregion
#region Constructor

        static GanttTaskDependencyToolTipPresenter()
        {
            // Points the default style key at this type so WPF applies the theme style keyed by
            // GanttTaskDependencyToolTipPresenter.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskDependencyToolTipPresenter), new FrameworkPropertyMetadata(typeof(GanttTaskDependencyToolTipPresenter)));
        }

#endregion
#region Properties

        #region Public

#region Dependency

        /// <summary>
        /// Gets/sets the dependency that is being presented.
        /// </summary>
        /// <seealso cref="DependencyProperty"/>
        public ProjectTaskDependency Dependency
        {
            get
            {
                // Casts the stored value; it is null when no dependency has been assigned, since
                // the property is registered with a null default.
                return (ProjectTaskDependency)this.GetValue(DependencyProperty);
            }
            set
            {
                this.SetValue(DependencyProperty, value);
            }
        }


#endregion //Dependency
#region LinkText

        /// <summary>
        /// Gets the text of the dependency's link.
        /// </summary>
        public string LinkText
        {
            get
            {
                // Returns whatever the binding set up in OnDependencyChanged currently produces,
                // or null when no dependency is set.
                return (string)this.GetValue(LinkTextProperty);
            }
            private set
            {
                this.SetValue(LinkTextProperty, value);
            }
        }


        #endregion // LinkText
        #endregion //Public

        #region Internal



        #endregion //Internal

        #region Private



        #endregion //Private

#region Unobsolete
#endregion Unobsolete


#endregion 
#endregion
        #endregion //Properties

        #region Methods

        #region Public
#region Infragistics Source Cleanup (Region)



#endregion
        #endregion //Public

        #region Private
#region Infragistics Source Cleanup (Region)


        #region OnDependencyChanged

        /// <summary>
        /// Runs for every change of Dependency. The cast holds because the callback is registered
        /// only on this type. The as cast turns a null new value into null, which the instance
        /// method treats as clearing.
        /// </summary>
        private static void OnDependencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GanttTaskDependencyToolTipPresenter instance = (GanttTaskDependencyToolTipPresenter)d;

            instance.OnDependencyChanged(e.NewValue as ProjectTaskDependency);
        }

        #endregion //OnDependencyChanged

        #region OnDependencyChanged

        private void OnDependencyChanged(ProjectTaskDependency newValue)
        {
            // ClearValue removes both the binding and any local value, so LinkText falls back to
            // its registered default instead of keeping the text of the previous dependency.
            if (newValue == null)
            {
                this.ClearValue(GanttTaskDependencyToolTipPresenter.LinkTextProperty);
                return;
            }

            // string.Format uses the text form of Link, so a Link that prints as Foo yields the
            // resource name TaskDependencyToolTip_FooLink; the resource looked up therefore
            // depends exactly on how Link formats.
            string propPath = string.Format("TaskDependencyToolTip_{0}Link", newValue.Link);
            // A fresh GanttResourceString is created on each change, and the binding reads its
            // Value property, so LinkText shows whatever text that object resolves for the name.
            Binding binding = new Binding("Value")
            {
                Source = new GanttResourceString()
                {
                    ResourceName = propPath,
                },
            };

            // SetBinding replaces any earlier binding on LinkText, so only the latest dependency's
            // resource feeds the text.
            this.SetBinding(GanttTaskDependencyToolTipPresenter.LinkTextProperty, binding);
        }

        #endregion //OnDependencyChanged

#endregion
        #endregion //Private

#region Unobsolete
#endregion Unobsolete


        #endregion //Methods
    }
}
