/*
 * Tests GanttCommandsHelper's rules for GanttCommandId. One set of tests checks which commands a
 * key with exact modifiers maps to under a given GanttStates combination. Another checks which
 * commands their minimum state allows. States are passed as long flag sets. Idle stands for a
 * project with tasks, a current task, selected rows and an active cell, and the edit, drag and
 * read-only flags are added to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Infragistics.Controls.Schedules.Primitives;
using Xunit;
using C = Infragistics.Controls.Schedules.GanttCommandId;
using S = Infragistics.Controls.Schedules.GanttStates;

namespace XamGantt.Tests
{
	// U4 Commands
	public class CommandsTests
	{
		private const S Idle = S.Project | S.ProjectTask | S.ProjectTasks | S.SelectedRows | S.ActiveCell;
		private const ModifierKeys None = ModifierKeys.None, Alt = ModifierKeys.Alt, AltShift = ModifierKeys.Alt | ModifierKeys.Shift;
		/// <summary>
		/// Enum.GetValues lists the members sorted by value, the same order OrderBy puts the
		/// expected lists in within AssertAllowed.
		/// </summary>
		private static readonly C[] All = Enum.GetValues(typeof(C)).Cast<C>().ToArray();
		private static readonly C[] Scrolls = { C.ScrollToNextTimescaleItem, C.ScrollToPreviousTimescaleItem, C.ScrollToNextTimescalePage, C.ScrollToPreviousTimescalePage };
		private readonly GanttCommandsHelper _helper = new GanttCommandsHelper();

		private C[] Keys(Key key, ModifierKeys modifiers, S state)
		{
			// GetMatchingCommands gives null when nothing matches, and the null-conditional call
			// keeps that null so tests can assert Null.
			return _helper.GetMatchingCommands(key, modifiers, (long)state)?.ToArray();
		}

		private void AssertAllowed(S state, IEnumerable<C> expected)
		{
			// Filters every command by whether the given flags meet its minimum state and compares
			// the result with the expected set sorted the same way.
			Assert.Equal(expected.OrderBy(c => c), All.Where(c => _helper.DoesMinimumStateMatch(c, (long)state)));
		}

		[Fact]
		public void AltShiftRightIndentsAndAltShiftLeftOutdents()
		{
			Assert.Equal(new[] { C.IndentTask }, Keys(Key.Right, AltShift, Idle));
			Assert.Equal(new[] { C.OutdentTask }, Keys(Key.Left, AltShift, Idle));
		}

		[Fact]
		public void AKeyMatchesOnlyWithItsExactModifiersAndAnyOfItsGestures()
		{
			Assert.Equal(new[] { C.ScrollToNextTimescaleItem }, Keys(Key.Right, Alt, Idle));
			// Right with no modifiers, or with Control added, matches nothing: the modifiers must
			// be exactly the gesture's.
			Assert.Null(Keys(Key.Right, None, Idle));
			Assert.Null(Keys(Key.Right, AltShift | ModifierKeys.Control, Idle));
			Assert.Null(Keys(Key.F9, ModifierKeys.Control, Idle));
			// Subtract and Add are the keypad keys; with Alt+Shift they hide and show subtasks.
			Assert.Equal(new[] { C.HideSubtasks }, Keys(Key.Subtract, AltShift, Idle));
			Assert.Equal(new[] { C.ShowSubtasks }, Keys(Key.Add, AltShift, Idle));
		}

		[Fact]
		public void KeysRunTheCommandsOfTheCurrentState()
		{
			// Delete needs selected rows, the command itself does not
			Assert.Null(Keys(Key.Delete, None, S.Project | S.ProjectTasks));
			Assert.Equal(new[] { C.DeleteTask }, Keys(Key.Delete, None, S.Project | S.ProjectTasks | S.SelectedRows));
			// The read-only flag blocks the delete key even with rows selected.
			Assert.Null(Keys(Key.Delete, None, Idle | S.ProjectIsReadOnly));
			// DeleteTask's own minimum state lacks SelectedRows, yet the key needs it, so key
			// matching checks more than the command's rule.
			Assert.True(_helper.DoesMinimumStateMatch(C.DeleteTask, (long)(S.Project | S.ProjectTasks)));

			// Escape picks its command from the mode: discard the edit in edit mode, cancel the
			// drag while dragging, nothing when idle.
			Assert.Equal(new[] { C.ExitEditModeAndDiscardChanges }, Keys(Key.Escape, None, Idle | S.IsInEditMode));
			Assert.Equal(new[] { C.CancelTaskBarDrag }, Keys(Key.Escape, None, Idle | S.IsDraggingTaskBar));
			Assert.Null(Keys(Key.Escape, None, Idle));
			Assert.Equal(new[] { C.ExitEditModeAndAcceptChanges }, Keys(Key.Enter, None, Idle | S.IsInEditMode));
			Assert.Null(Keys(Key.Enter, None, Idle));
			Assert.Equal(new[] { C.EnterEditMode }, Keys(Key.F2, None, Idle));
			// Clearing ActiveCell from Idle leaves F2 with no cell to edit.
			Assert.Null(Keys(Key.F2, None, Idle & ~S.ActiveCell));

			// the timescale scrolls while a bar is dragged, not in edit mode; the project scrolls in neither
			Assert.Equal(new[] { C.ScrollToNextTimescalePage }, Keys(Key.PageDown, Alt, Idle | S.IsDraggingTaskBar));
			Assert.Null(Keys(Key.PageDown, Alt, Idle | S.IsInEditMode));
			Assert.Null(Keys(Key.Home, Alt, Idle | S.IsDraggingTaskBar));
		}

		[Fact]
		public void EveryCommandIsDefinedAndRunsOnlyInTheStatesItsRulesAllow()
		{
			Assert.Null(_helper.GetDefinition(C.NotACommand));
			// The first value in enum order is skipped; the line above shows NotACommand has no
			// definition.
			Assert.All(All.Skip(1), c => Assert.NotNull(_helper.GetDefinition(c)));

			// In the idle state everything but the placeholder, the drag cancel and the two edit
			// exits is allowed.
			AssertAllowed(Idle, All.Except(new[] { C.NotACommand, C.CancelTaskBarDrag, C.ExitEditModeAndAcceptChanges, C.ExitEditModeAndDiscardChanges }));
			AssertAllowed(Idle | S.IsInEditMode, new[] { C.ExitEditModeAndAcceptChanges, C.ExitEditModeAndDiscardChanges });
			AssertAllowed(Idle | S.IsDraggingTaskBar, Scrolls.Concat(new[] { C.CancelTaskBarDrag }));
			// With every flag set, only the commands that end a drag or an edit remain.
			AssertAllowed(S.All, new[] { C.CancelTaskBarDrag, C.ExitEditModeAndAcceptChanges, C.ExitEditModeAndDiscardChanges });

			// a read-only project: only what changes the view
			AssertAllowed(Idle | S.ProjectIsReadOnly, Scrolls.Concat(new[] { C.HideSubtasks, C.ShowSubtasks, C.ClearSort, C.ScrollToProjectStart,
				C.ScrollToProjectFinish, C.ScrollToTaskStart, C.ScrollToTaskFinish, C.HideColumn, C.InsertColumn, C.ChangeViewTable }));

			// no task: nothing that acts on tasks; one task: only what acts on one task
			AssertAllowed(S.Project | S.ActiveCell, Scrolls.Concat(new[] { C.ClearSort, C.ScrollToProjectStart, C.ScrollToProjectFinish, C.HideColumn,
				C.InsertColumn, C.InsertTask, C.AddTask, C.AddSubtask, C.DeleteLink, C.ChangeViewTable, C.CalculateProject, C.EnterEditMode }));
			// One task is enough to scroll to its finish, but RespectLinks needs more than a
			// project with one task.
			Assert.True(_helper.DoesMinimumStateMatch(C.ScrollToTaskFinish, (long)(S.Project | S.ProjectTask)));
			Assert.False(_helper.DoesMinimumStateMatch(C.RespectLinks, (long)(S.Project | S.ProjectTask)));
		}
	}
}
