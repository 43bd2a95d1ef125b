// The definitions of the gantt commands: the states each one needs and must not be in, and the key gestures that
// run it. Written from its callers in src/ (XamGantt.DependencyPropertiesAndPublicMethods.cs, XamGantt.CommandExecution.cs).
using System.Collections.Generic;
using System.Windows.Input;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Holds one definition per command, all built in the constructor. Callers ask it two things:
	/// whether a command may run in a given state bit set, and which commands a key press runs in
	/// that state.
	/// </summary>
	internal class GanttCommandsHelper
	{
		#region Member Variables

		/// <summary>
		/// Add uses Dictionary.Add, so registering the same command id twice throws an
		/// ArgumentException while the helper is being constructed.
		/// </summary>
		private readonly Dictionary<GanttCommandId, GanttCommandDefinition> _definitions = new Dictionary<GanttCommandId, GanttCommandDefinition>();

		#endregion //Member Variables

		#region Constructor

		internal GanttCommandsHelper()
		{
			// states that stop every command that changes the project or the grid (the timescale still scrolls while a bar is dragged)
			const GanttStates Busy = GanttStates.IsInEditMode | GanttStates.IsDraggingTaskBar;
			// Commands that change tasks, links or scheduling also need a project that is not
			// read-only. Commands that only change the view (subtask folding, sorting, scrolling,
			// columns, the view table) use Busy alone, so they still run on a read-only project.
			const GanttStates BusyOrReadOnly = Busy | GanttStates.ProjectIsReadOnly;
			// Both bits must be set for the Tasks commands to run; Project alone is not enough.
			const GanttStates Tasks = GanttStates.Project | GanttStates.ProjectTasks;
			const ModifierKeys AltShift = ModifierKeys.Alt | ModifierKeys.Shift;

			this.Add(GanttCommandId.IndentTask, Tasks, BusyOrReadOnly, new KeyGestureInfo(Key.Right, AltShift));
			this.Add(GanttCommandId.OutdentTask, Tasks, BusyOrReadOnly, new KeyGestureInfo(Key.Left, AltShift));
			this.Add(GanttCommandId.ChangeTaskToManual, Tasks, BusyOrReadOnly);
			this.Add(GanttCommandId.ChangeTaskToAutomatic, Tasks, BusyOrReadOnly);
			// Two gestures let both the main keyboard's minus key and the numeric keypad's
			// subtract key run the command with Alt+Shift.
			this.Add(GanttCommandId.HideSubtasks, Tasks, Busy, new KeyGestureInfo(Key.OemMinus, AltShift), new KeyGestureInfo(Key.Subtract, AltShift));
			this.Add(GanttCommandId.ShowSubtasks, Tasks, Busy, new KeyGestureInfo(Key.OemPlus, AltShift), new KeyGestureInfo(Key.Add, AltShift));
			this.Add(GanttCommandId.ClearSort, GanttStates.Project, Busy);
			this.Add(GanttCommandId.ScrollToProjectStart, GanttStates.Project, Busy, new KeyGestureInfo(Key.Home, ModifierKeys.Alt));
			this.Add(GanttCommandId.ScrollToProjectFinish, GanttStates.Project, Busy, new KeyGestureInfo(Key.End, ModifierKeys.Alt));
			this.Add(GanttCommandId.ScrollToTaskStart, GanttStates.Project | GanttStates.ProjectTask, Busy, new KeyGestureInfo(Key.F5, ModifierKeys.Control | ModifierKeys.Shift));
			this.Add(GanttCommandId.ScrollToTaskFinish, GanttStates.Project | GanttStates.ProjectTask, Busy);
			// The timescale scroll commands are blocked only by edit mode, so they keep running
			// while a task bar is dragged.
			this.Add(GanttCommandId.ScrollToNextTimescaleItem, GanttStates.Project, GanttStates.IsInEditMode, new KeyGestureInfo(Key.Right, ModifierKeys.Alt));
			this.Add(GanttCommandId.ScrollToPreviousTimescaleItem, GanttStates.Project, GanttStates.IsInEditMode, new KeyGestureInfo(Key.Left, ModifierKeys.Alt));
			this.Add(GanttCommandId.ScrollToNextTimescalePage, GanttStates.Project, GanttStates.IsInEditMode, new KeyGestureInfo(Key.PageDown, ModifierKeys.Alt));
			this.Add(GanttCommandId.ScrollToPreviousTimescalePage, GanttStates.Project, GanttStates.IsInEditMode, new KeyGestureInfo(Key.PageUp, ModifierKeys.Alt));
			this.Add(GanttCommandId.ChangeTaskToInactive, Tasks, BusyOrReadOnly);
			this.Add(GanttCommandId.ChangeTaskToActive, Tasks, BusyOrReadOnly);
			this.Add(GanttCommandId.ToggleTaskActive, Tasks, BusyOrReadOnly);
			this.Add(GanttCommandId.HideColumn, GanttStates.Project, Busy);
			this.Add(GanttCommandId.InsertColumn, GanttStates.Project, Busy);
			// The gesture adds SelectedRows to the command's own requirement. Example: in a state
			// with Project and ProjectTasks but no SelectedRows, DoesMinimumStateMatch still
			// returns true, yet pressing Delete returns no commands.
			this.Add(GanttCommandId.DeleteTask, Tasks, BusyOrReadOnly, new KeyGestureInfo(Key.Delete, ModifierKeys.None, GanttStates.SelectedRows));
			this.Add(GanttCommandId.InsertTask, GanttStates.Project, BusyOrReadOnly, new KeyGestureInfo(Key.Insert, ModifierKeys.None));
			this.Add(GanttCommandId.AddTask, GanttStates.Project, BusyOrReadOnly);
			this.Add(GanttCommandId.AddSubtask, GanttStates.Project, BusyOrReadOnly);
			this.Add(GanttCommandId.DeleteLink, GanttStates.Project, BusyOrReadOnly);
			this.Add(GanttCommandId.ChangeViewTable, GanttStates.Project, Busy);
			this.Add(GanttCommandId.CalculateProject, GanttStates.Project, BusyOrReadOnly, new KeyGestureInfo(Key.F9, ModifierKeys.None));
			this.Add(GanttCommandId.RespectLinks, Tasks, BusyOrReadOnly);
			// A disallowed state of 0 blocks nothing, because (state & 0) == 0 always holds in
			// Matches.
			this.Add(GanttCommandId.CancelTaskBarDrag, GanttStates.IsDraggingTaskBar, 0, new KeyGestureInfo(Key.Escape, ModifierKeys.None));
			this.Add(GanttCommandId.EnterEditMode, GanttStates.ActiveCell, Busy | GanttStates.ProjectIsReadOnly, new KeyGestureInfo(Key.F2, ModifierKeys.None));
			this.Add(GanttCommandId.ExitEditModeAndAcceptChanges, GanttStates.IsInEditMode, 0, new KeyGestureInfo(Key.Enter, ModifierKeys.None));
			// Escape is mapped to this command and to CancelTaskBarDrag. When the state has both
			// IsInEditMode and IsDraggingTaskBar, GetMatchingCommands returns both, and the caller
			// decides between them.
			this.Add(GanttCommandId.ExitEditModeAndDiscardChanges, GanttStates.IsInEditMode, 0, new KeyGestureInfo(Key.Escape, ModifierKeys.None));
		}

		#endregion //Constructor

		#region Methods

		/// <summary>
		/// Returns whether the state holds every state the command needs and none that it must not be in.
		/// </summary>
		internal bool DoesMinimumStateMatch(GanttCommandId command, long currentState)
		{
			var definition = this.GetDefinition(command);
			// Passes 0 as the extra required state, so a gesture's own requirement, such as
			// SelectedRows for Delete, is ignored here. An unknown command gives false.
			return definition != null && definition.Matches(currentState, 0);
		}

		/// <summary>
		/// Returns the definition of the command, or null when there is none.
		/// </summary>
		internal GanttCommandDefinition GetDefinition(GanttCommandId command)
		{
			GanttCommandDefinition definition;
			// TryGetValue leaves definition null when the command has no entry.
			_definitions.TryGetValue(command, out definition);
			return definition;
		}

		/// <summary>
		/// Returns the commands that the key with the modifiers runs in the current state, or null when there are none.
		/// </summary>
		internal IList<GanttCommandId> GetMatchingCommands(Key key, ModifierKeys modifiers, long currentState)
		{
			List<GanttCommandId> commands = null;

			// Every definition is checked, so one key can match several commands. The break below
			// adds each command at most once, even if several of its gestures match.
			foreach (var definition in _definitions.Values)
			{
				foreach (var gesture in definition._gestures)
				{
					// Modifiers must be equal, not merely contained. For example, Alt+Right
					// matches ScrollToNextTimescaleItem but not IndentTask, whose gesture needs
					// Alt+Shift.
					if (gesture.Key == key && gesture.Modifiers == modifiers && definition.Matches(currentState, (long)gesture.RequiredState))
					{
						(commands = commands ?? new List<GanttCommandId>()).Add(definition._command);
						break;
					}
				}
			}

			// Null, not an empty list, when nothing matches, so callers must check for null.
			return commands;
		}

		private void Add(GanttCommandId command, GanttStates requiredState, GanttStates disallowedState, params KeyGestureInfo[] gestures)
		{
			// The states are widened to long here so that Matches can test them against the long
			// state values that callers pass in.
			_definitions.Add(command, new GanttCommandDefinition(command, (long)requiredState, (long)disallowedState, gestures));
		}

		#endregion //Methods

		#region GanttCommandDefinition

		internal class GanttCommandDefinition
		{
			internal readonly GanttCommandId _command;
			internal readonly long _requiredState;
			internal readonly long _disallowedState;
			/// <summary>
			/// An empty array when the command was added without gestures; such a command never
			/// comes back from GetMatchingCommands.
			/// </summary>
			internal readonly KeyGestureInfo[] _gestures;

			internal GanttCommandDefinition(GanttCommandId command, long requiredState, long disallowedState, KeyGestureInfo[] gestures)
			{
				_command = command;
				_requiredState = requiredState;
				_disallowedState = disallowedState;
				_gestures = gestures;
			}

			internal bool Matches(long currentState, long extraRequiredState)
			{
				long required = _requiredState | extraRequiredState;
				// Every required bit must be set and no disallowed bit may be set. Example:
				// required is Project|ProjectTasks and the state holds only Project, so (state &
				// required) != required and the result is false.
				return (currentState & required) == required && (currentState & _disallowedState) == 0;
			}
		}

		#endregion //GanttCommandDefinition

		#region KeyGestureInfo

		// a key with its modifiers and any state the key needs beyond the command's own
		internal struct KeyGestureInfo
		{
			internal readonly Key Key;
			internal readonly ModifierKeys Modifiers;
			/// <summary>
			/// The default of 0 adds nothing to the command's own required state.
			/// </summary>
			internal readonly GanttStates RequiredState;

			internal KeyGestureInfo(Key key, ModifierKeys modifiers, GanttStates requiredState = 0)
			{
				this.Key = key;
				this.Modifiers = modifiers;
				this.RequiredState = requiredState;
			}
		}

		#endregion //KeyGestureInfo
	}
}
