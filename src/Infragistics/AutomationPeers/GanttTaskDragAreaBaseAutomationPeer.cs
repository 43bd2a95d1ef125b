/*
 * Exposes a task bar's drag handle to UI Automation as a Custom control that supports the
 * Transform pattern for moving only. When no automation name is set, the name falls back to the
 * handle's CurrentAreaType. A Move request is validated and then turned into a drag on the nearest
 * ancestor task presenter, which receives the handle's area type and the requested x and y. Resize
 * and Rotate always throw.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Schedules;
using Infragistics.Controls;

namespace Infragistics.AutomationPeers
{
	/// <summary>
	/// Exposes <see cref="GanttTaskDragAreaBase"/> types to UI automation.
	/// </summary>
	public class GanttTaskDragAreaBaseAutomationPeer : FrameworkElementAutomationPeer, ITransformProvider
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of <see cref="GanttTaskDragAreaBaseAutomationPeer"/>.
		/// </summary>
		/// <param name="owner">The <see cref="GanttTaskDragAreaBase"/> to expose.</param>
		public GanttTaskDragAreaBaseAutomationPeer(GanttTaskDragAreaBase owner)
			: base(owner)
		{
		}

		#endregion // Constructor

		#region Base class overrides

		#region GetAutomationControlTypeCore

		/// <summary>
		/// Returns the control type for this peer.
		/// </summary>
		/// <returns>Custom</returns>
		/// <seealso cref="AutomationPeer.GetAutomationControlTypeCore"/>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Custom;
		}

		#endregion // GetAutomationControlTypeCore

		#region GetClassNameCore

		/// <summary>
		/// Returns the class name of the object that is associated with <see cref="GanttTaskDragAreaBase"/>
		/// </summary>
		/// <returns>The class name of the <see cref="GanttTaskDragAreaBase"/></returns>
		/// <seealso cref="Infragistics.Controls.Schedules.Primitives.GanttTaskDragAreaBase"/>
		/// <seealso cref="AutomationPeer.GetClassNameCore"/>
		protected override string GetClassNameCore()
		{
			// Uses the runtime type name, so each derived handle type reports its own class name.
			return this.Owner.GetType().Name;
		}

		#endregion // GetClassNameCore

		#region GetNameCore

		/// <summary>
		/// Returns the name of an element that is associated with this <see cref="GanttTaskDragAreaBase"/>
		/// </summary>
		/// <returns>The class name of the element that is associated with this automation peer</returns>
		/// <seealso cref="Infragistics.Controls.Schedules.Primitives.GanttTaskDragAreaBase"/>
		/// <seealso cref="AutomationPeer.GetNameCore"/>
		protected override string GetNameCore()
		{
			string name = base.GetNameCore();

			if (String.IsNullOrEmpty(name))
			{
				GanttTaskDragAreaBase dragArea = this.Owner as GanttTaskDragAreaBase;
				
				// The name becomes the text of the area-type value, such as the enum member name.
				name = dragArea.CurrentAreaType.ToString();
			}
			return name;
		}

		#endregion // GetNameCore

		#region GetPattern

		/// <summary>
		/// Returns the automation pattern for the requested pattern interface
		/// </summary>
		/// <param name="patternInterface">One of the supported pattern interfaces</param>
		public override object GetPattern(PatternInterface patternInterface)
		{
			// Only Transform is added here; every other pattern request goes to the base peer.
			if (patternInterface == PatternInterface.Transform)
				return this;

			return base.GetPattern(patternInterface);
		}

		#endregion // GetPattern

		#endregion // Base class overrides

		#region ITransformProvider Members

		bool ITransformProvider.CanMove
		{
			get
			{
				// Moving is allowed exactly when the handle element is enabled.
				return ((GanttTaskDragAreaBase)this.Owner).IsEnabled;
			}
		}

		bool ITransformProvider.CanResize
		{
			get { return false; }
		}

		bool ITransformProvider.CanRotate
		{
			get { return false; }
		}

		void ITransformProvider.Move(double x, double y)
		{
			// Checks run in this order: a disabled element gives ElementNotEnabledException,
			// CanMove false gives InvalidOperationException, and an infinite or NaN coordinate
			// gives ArgumentOutOfRangeException naming that argument.
			if ( this.IsEnabled() == false )
				throw new ElementNotEnabledException();

			if ( ((ITransformProvider)this).CanMove == false )
				throw new InvalidOperationException();

			if ( Double.IsInfinity(x) || Double.IsNaN(x) )
				throw new ArgumentOutOfRangeException("x");
			if ( Double.IsInfinity(y) || Double.IsNaN(y) )
				throw new ArgumentOutOfRangeException("y");

			GanttTaskDragAreaBase area = this.Owner as GanttTaskDragAreaBase;
			// Walks up the visual tree from the handle; a handle that is not inside a task
			// presenter cannot be moved.
			GanttTaskPresenterBase taskPresenter = PresentationUtilities.GetVisualAncestor<GanttTaskPresenterBase>(area, null, null);
			if ( taskPresenter == null )
				throw new InvalidOperationException();

			// Starts the drag at point (0, 0) with this handle's area type and the requested x and
			// y.
			taskPresenter.InitiateDrag(new Point(0, 0), area.CurrentAreaType, true, x, y);
		}

		void ITransformProvider.Resize(double width, double height)
		{
			// Fails even when the element is enabled, matching CanResize returning false; Rotate
			// below behaves the same way.
			if (this.IsEnabled() == false)
				throw new ElementNotEnabledException();

			throw new InvalidOperationException();
		}

		void ITransformProvider.Rotate(double degrees)
		{
			if (this.IsEnabled() == false)
				throw new ElementNotEnabledException();

			throw new InvalidOperationException();
		} 

		#endregion
	}
}
