/*
 * Defines small value types that identify places in the chart's grid: a row by its project task, a
 * column by its string key, and a cell by both. Each overrides Equals and GetHashCode so it can be
 * compared directly or used as a dictionary key. A cell hands out its row and column as new values
 * built from its own fields. Tasks are compared by reference and keys by string content, and null
 * members are allowed throughout, as in a default-constructed value.
 */
using System;
using System.Windows;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	#region GanttGridCell

	/// <summary>
	/// Identifies a specific cell in the grid given its row and column.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// The GanttGridCell structure identifies a given grid cell, in terms of the <see cref="Task"/> 
	/// associated with the row and the <see cref="GanttGridColumn"/>.
	/// </para>
	/// </remarks>
	/// <seealso cref="GanttGridColumn"/>
	/// <seealso cref="XamGantt.EditorCellTemplate"/>
	/// <seealso cref="XamGantt.EditorCellTemplateSelector"/>
	/// <seealso cref="XamGantt.EditorCellValueConverter"/>
	public struct GanttGridCell : IEquatable<GanttGridCell>
	{
		/// <summary>
		/// Both fields are null in a default GanttGridCell; equality and hashing below tolerate
		/// that.
		/// </summary>
		private IProjectTask _task;
		private string _columnKey;
		
		/// <summary>
		/// Initializes the cell with the specified task and column key.
		/// </summary>
		/// <param name="task">Identifies the Task associated with the row.</param>
		/// <param name="columnKey">Identifies the key of the <see cref="GanttGridColumn"/> instance.</param>
		public GanttGridCell(IProjectTask task, string columnKey)
		{
			_task = task;
			_columnKey = columnKey;
		}

		/// <summary>
		/// Indicates whether the specified object is equal
		/// to this instance.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <returns>True if the specified object is equal to this column.</returns>
		public override bool Equals(object obj)
		{
			// Null and boxed values of any other type are never equal; a boxed GanttGridCell is
			// unboxed and compared field by field through the typed overload.
			if (!(obj is GanttGridCell))
			{
				return false;
			}

			return this.Equals((GanttGridCell)obj);
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		public override int GetHashCode()
		{
			// XORs the key's hash with the task's hash and skips a null part, so a default cell
			// hashes to 0. Cells that are equal share both the task reference and the key text, so
			// they always hash alike, as Equals requires.
			int hashCode = 0;

			if (_columnKey != null)
			{
				hashCode ^= _columnKey.GetHashCode();
			}

			if (_task != null)
			{
				hashCode ^= _task.GetHashCode();
			}

			return hashCode;
		}

		/// <summary>
		/// Returns the associated <see cref="GanttGridColumn"/>.
		/// </summary>
		public GanttGridColumn Column
		{
			get
			{
				// A fresh column value is built on each read; because column equality is by key,
				// two reads still compare equal.
				return new GanttGridColumn(_columnKey);
			}
		}

		/// <summary>
		/// Returns the associated <see cref="GanttGridRow"/>.
		/// </summary>
		public GanttGridRow Row
		{
			get
			{
				// Likewise a fresh row on each read, equal to any other row that holds the same
				// task reference.
				return new GanttGridRow(_task);
			}
		}

		/// <summary>
		/// [Hidden] Gets the key of the column.
		/// </summary>
		internal string ColumnKey
		{
			get
			{
				return _columnKey;
			}
		}

		/// <summary>
		/// Gets the project task that represents the row containing this cell.
		/// </summary>
		internal IProjectTask Task
		{
			get
			{
				return _task;
			}
		}

		#region IEquatable<GanttGridCell> Members

		/// <summary>
		/// Indicates whether the <see cref="Task"/> and key of the <see cref="GanttGridColumn"/> containing this cell
		/// is equal to those of the the other <see cref="GanttGridCell"/> instance.
		/// </summary>
		/// <param name="other">Gantt grid cell to compare.</param>
		/// <returns>True if these objects are equal.</returns>
		public bool Equals(GanttGridCell other)
		{
			// The == on the interface-typed task compares references, so two distinct task objects
			// never match even if they hold the same data. The keys compare by characters,
			// ordinally, so "Name" and "name" are different columns, and two null keys are equal.
			return other._task == _task && other._columnKey == _columnKey;
		}

		#endregion
	}
	#endregion //GanttGridCell
}

namespace Infragistics.Controls.Schedules
{
	#region GanttGridColumn
	/// <summary>
	/// Provides information about a column in the <see cref="XamGantt"/> control.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// This stucture provides access to the key of a XamGantt column. The key identifies columns that are either built in to the control or 
	/// has been created by the application with its own unique string.
	/// </para>
	/// </remarks>
	/// <seealso cref="XamGantt.Columns"/>
	/// <seealso cref="XamGantt.EditorCellTemplate"/>
	/// <seealso cref="XamGantt.EditorCellTemplateSelector"/>
	/// <seealso cref="XamGantt.EditorCellValueConverter"/>
	public struct GanttGridColumn : IEquatable<GanttGridColumn>
	{
		/// <summary>
		/// The only state of a column; null in a default GanttGridColumn.
		/// </summary>
		private string _key;

		/// <summary>
		/// Initializes a new instance of the GanttGridColumn class
		/// with the specified string identifier.
		/// </summary>
		/// <param name="key">The key of the GanttGridColumn.</param>
		public GanttGridColumn(string key)
		{
			_key = key;
		}

		/// <summary>
		/// Indicates whether the specified object is equal
		/// to this instance.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <returns>True if the specified object is equal to this column.</returns>
		public override bool Equals(object obj)
		{
			if (!(obj is GanttGridColumn))
			{
				return false;
			}

			return this.Equals((GanttGridColumn)obj);
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash is the key's string hash, or 0 for a null key, so a column built with null
			// and a default column both hash to 0 and compare equal.
			int hashCode = 0;

			if (_key != null)
			{
				hashCode ^= _key.GetHashCode();
			}

			return hashCode;
		}

		/// <summary>
		/// Retrieves the key of the column.
		/// </summary>
		public string Key
		{
			get
			{
				return _key;
			}
		}

		#region IEquatable<GanttGridColumn> Members

		/// <summary>
		/// Indicates whether the key of the <see cref="GanttGridColumn"/> is equal to the key
		/// of the other <see cref="GanttGridColumn"/> instance.
		/// </summary>
		/// <param name="other">Gantt grid column to compare.</param>
		/// <returns>True if these objects are equal.</returns>
		public bool Equals(GanttGridColumn other)
		{
			// String == compares characters ordinally, so keys that differ only in case identify
			// different columns.
			return other._key == _key;
		}

		#endregion
	}
	#endregion //GanttGridColumn

	#region GanttGridRow

	/// <summary>
	/// Identifies a specific row in the grid.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// The GanttGridRow structure identifies a given grid row, in terms of the <see cref="Task"/> 
	/// associated with the row.
	/// </para>
	/// </remarks>
	/// <seealso cref="XamGantt.EditorCellTemplate"/>
	/// <seealso cref="XamGantt.EditorCellTemplateSelector"/>
	/// <seealso cref="XamGantt.EditorCellValueConverter"/>
	public struct GanttGridRow : IEquatable<GanttGridRow>
	{
		/// <summary>
		/// Null in a default GanttGridRow, which then equals any other row built with a null task.
		/// </summary>
		private IProjectTask _task;

		/// <summary>
		/// Initializes the row with the associated gantt task.
		/// </summary>
		/// <param name="task">The task.</param>
		public GanttGridRow(IProjectTask task)
		{
			_task = task;
		}

		/// <summary>
		/// Indicates whether the specified object is equal
		/// to this instance.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <returns>True if the specified object is equal to this column.</returns>
		public override bool Equals(object obj)
		{
			if (!(obj is GanttGridRow))
			{
				return false;
			}

			return this.Equals((GanttGridRow)obj);
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = 0;

			// A null task contributes nothing, leaving 0; otherwise the task's own hash is used,
			// which stays consistent with the reference comparison in Equals.
			if (_task != null)
			{
				hashCode ^= _task.GetHashCode();
			}

			return hashCode;
		}

		/// <summary>
		/// Gets the project task that represents this row in the grid.
		/// </summary>
		public IProjectTask Task
		{
			get
			{
				return _task;
			}
		}

		#region IEquatable<GanttGridRow> Members

		/// <summary>
		/// Indicates whether the <see cref="Task"/> for this row is equal
		/// to the <see cref="Task"/> of the other <see cref="GanttGridRow"/> instance.
		/// </summary>
		/// <param name="other">Gantt grid row to compare.</param>
		/// <returns>True if these objects are equal.</returns>
		public bool Equals(GanttGridRow other)
		{
			// Reference comparison on the interface type: rows match only when they hold the very
			// same task object.
			return other._task == _task;
		}

		#endregion
	}
	#endregion //GanttGridRow
}
