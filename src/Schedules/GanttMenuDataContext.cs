/*
 * Carries what a context menu needs to know, namely the gantt, the area, the target element and
 * the task, as read-only properties for menu bindings, plus a slot that stores a previous data
 * context.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.ComponentModel;


namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Object used by the gantt when displaying menus.
	/// </summary>
	public class GanttMenuDataContext : Infragistics.PropertyChangeNotifier
	{
		#region Constructor 
		/// <summary>
		/// Parameterless constructor hidden from editors; it leaves every field at its default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public GanttMenuDataContext()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttMenuDataContext"/> class.
		/// </summary>
		/// <param name="gantt">The gantt for which the menu is displayed.</param>
		/// <param name="menuArea">The area for which the menu is displayed.</param>
		/// <param name="targetElement">Can be null</param>
		/// <param name="task">Can be null</param>
		public GanttMenuDataContext(XamGantt gantt, GanttContextMenuArea menuArea, UIElement targetElement, IProjectTask task)
		{
			// The gantt is checked before any field is assigned, so a null gantt fails without
			// leaving a partly built object.
			Infragistics.CoreUtilities.ValidateNotNull(gantt, "gantt");

			// The gantt and the target element are held through weak references, so a menu context
			// that outlives them does not keep them from being collected.
			this._gantt = new WeakReference(gantt);
			this._menuArea = menuArea;

			// A null target element leaves the field null instead of wrapping null.
			this._targetElement = targetElement == null
				? null
				: new WeakReference(targetElement);

			// The task is held by a normal reference, unlike the gantt and the element.
			this._task = task;
		} 
		#endregion //Constructor

		#region Properties

		#region Public Properties

		#region Gantt

		private WeakReference _gantt;

		/// <summary>
		/// Gets a <see cref="XamGantt"/> for which the context menu is being displayed.
		/// </summary>
		public XamGantt Gantt
		{
			get
			{
				return CoreUtilities.GetWeakReferenceTargetSafe(this._gantt) as XamGantt;
			}
		}
		#endregion //Gantt

		#region MenuArea

		private GanttContextMenuArea _menuArea;

		/// <summary>
		/// Gets a <see cref="GanttContextMenuArea"/> identifying the area for which the context menu is being displayed.
		/// </summary>
		public GanttContextMenuArea MenuArea
		{
			get
			{
				return this._menuArea;
			}
		}
		#endregion //MenuArea

		#region TargetElement

		private WeakReference _targetElement;

		/// <summary>
		/// Gets the element for which the context menu is being displayed.
		/// </summary>
		public UIElement TargetElement
		{
			get
			{
				return CoreUtilities.GetWeakReferenceTargetSafe(this._targetElement) as UIElement;
			}
		}
		#endregion //TargetElement

		#region Task

		private IProjectTask _task;

		/// <summary>
		/// Gets the task associated with the menu.
		/// </summary>
		public IProjectTask Task
		{
			get
			{
				return this._task;
			}
		}
		#endregion //Task

		#endregion //Public Properties

		#region Internal Properties

		#region OldDataContext

		/// <summary>
		/// Plain storage with no change notification; other code in the assembly sets and reads it.
		/// </summary>
		private object _oldDataContext;

		internal object OldDataContext
		{
			get
			{
				return this._oldDataContext;
			}
			set
			{
				this._oldDataContext = value;
			}
		}
		#endregion //OldDataContext

		#endregion //Internal Properties

		#endregion //Properties
	}
}
