// Stand-in for the maker's grid library: the grid's settings objects, selection collections, enumerations and event arguments. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Infragistics.Controls.Grids
{
	#region Enumerations

	public enum EditingType { None, Cell }

	public enum MouseEditingAction { None, SingleClick, DoubleClick }

	public enum ColumnMovingType { Disabled, Immediate }

	public enum CellSelectionAction { SelectCell, SelectRow }

	public enum SelectionType { None, Single, Multiple }

	public enum DeleteKeyAction { None }

	public enum DropOperationType { Move, ResizingStart, ResizingDrop }

	/// <summary>Where a cell that is made active is brought into view: NotSet and OffScreen both scroll only when it is out of view.</summary>
	public enum CellAlignment { NotSet, OffScreen }

	/// <summary>What caused an action: code, or a user's select gesture (whose modifier keys then count).</summary>
	public enum InvokeAction { Code, SelectGesture }

	#endregion // Enumerations

	#region Settings

	/// <summary>Settings that can be changed after they are given to a grid; the grid re-renders its rows when they change.</summary>
	public abstract class SettingsBase : DependencyObject
	{
		internal XamGrid Grid { get; set; }

		protected void OnSettingChanged()
		{
			if (this.Grid != null)
				this.Grid.ResetPanelRows(true);
		}

		internal static void OnSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SettingsBase)d).OnSettingChanged();
		}
	}

	public class EditingSettings : SettingsBase
	{
		public EditingSettings()
		{
			this.IsF2EditingEnabled = true;
			this.IsMouseActionEditingEnabled = MouseEditingAction.DoubleClick;
		}

		public EditingType AllowEditing { get; set; }

		public bool IsF2EditingEnabled { get; set; }

		public MouseEditingAction IsMouseActionEditingEnabled { get; set; }
	}

	public class ColumnMovingSettings : SettingsBase
	{
		public ColumnMovingSettings()
		{
			this.AllowColumnMoving = ColumnMovingType.Immediate;
		}

		public ColumnMovingType AllowColumnMoving { get; set; }
	}

	/// <summary>Settings of the column chooser; this grid has no chooser, so they are only kept.</summary>
	public class ColumnChooserSettings : SettingsBase
	{
		public bool AllowHiddenColumnIndicator { get; set; }

		public bool AllowHideColumnIcon { get; set; }
	}

	/// <summary>Settings of column resizing; a header is resized by dragging its right edge, one column at a time.</summary>
	public class ColumnResizingSettings : SettingsBase
	{
		public bool AllowMultipleColumnResize { get; set; }
	}

	/// <summary>Settings that carry a style for the cells they govern.</summary>
	public abstract class StyleSettingsBase : SettingsBase
	{
		public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style",
			typeof(Style), typeof(StyleSettingsBase), new PropertyMetadata(null, OnSettingChanged));

		public Style Style
		{
			get { return (Style)this.GetValue(StyleProperty); }
			set { this.SetValue(StyleProperty, value); }
		}
	}

	public class RowSelectorSettings : StyleSettingsBase
	{
		public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register("HeaderStyle",
			typeof(Style), typeof(RowSelectorSettings), new PropertyMetadata(null, OnSettingChanged));

		public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility",
			typeof(Visibility), typeof(RowSelectorSettings), new PropertyMetadata(Visibility.Collapsed, OnSettingChanged));

		public static readonly DependencyProperty EnableRowNumberingProperty = DependencyProperty.Register("EnableRowNumbering",
			typeof(bool), typeof(RowSelectorSettings), new PropertyMetadata(false, OnSettingChanged));

		public bool EnableRowNumbering
		{
			get { return (bool)this.GetValue(EnableRowNumberingProperty); }
			set { this.SetValue(EnableRowNumberingProperty, value); }
		}

		public Style HeaderStyle
		{
			get { return (Style)this.GetValue(HeaderStyleProperty); }
			set { this.SetValue(HeaderStyleProperty, value); }
		}

		public Visibility Visibility
		{
			get { return (Visibility)this.GetValue(VisibilityProperty); }
			set { this.SetValue(VisibilityProperty, value); }
		}
	}

	public class FillerColumnSettings : StyleSettingsBase
	{
		public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register("HeaderStyle",
			typeof(Style), typeof(FillerColumnSettings), new PropertyMetadata(null, OnSettingChanged));

		public Style HeaderStyle
		{
			get { return (Style)this.GetValue(HeaderStyleProperty); }
			set { this.SetValue(HeaderStyleProperty, value); }
		}
	}

	/// <summary>How clicks select and what is selected.</summary>
	public class SelectionSettings : SettingsBase
	{
		public SelectionSettings()
		{
			this.CellSelection = this.RowSelection = this.ColumnSelection = SelectionType.Multiple;
			this.SelectedCells = new SelectedCellsCollection();
			this.SelectedRows = new SelectedRowsCollection();
			this.SelectedColumns = new SelectedColumnsCollection();
		}

		public CellSelectionAction CellClickAction { get; set; }

		public SelectionType CellSelection { get; set; }

		public SelectionType ColumnSelection { get; set; }

		public SelectionType RowSelection { get; set; }

		public SelectedCellsCollection SelectedCells { get; private set; }

		public SelectedColumnsCollection SelectedColumns { get; private set; }

		public SelectedRowsCollection SelectedRows { get; private set; }
	}

	/// <summary>The sorted columns; the grid hands them to its items source when that is a collection view.</summary>
	public class SortingSettings : SettingsBase
	{
		public SortingSettings()
		{
			this.SortedColumns = new ObservableCollection<Column>();
		}

		public ObservableCollection<Column> SortedColumns { get; private set; }
	}

	#endregion // Settings

	#region Selection collections

	/// <summary>A selection: items are unique; each change (or each batch of changes) is reported with the items before it.</summary>
	public abstract class SelectionCollection<T> : ObservableCollection<T>
		where T : class
	{
		private List<T> _previous = new List<T>();
		private int _suspended;
		private bool _changed;

		internal SelectionCollection()
		{
		}

		internal SelectionCollection(IEnumerable<T> items)
			: base(items)
		{
		}

		internal Action<List<T>> Changed { get; set; }

		internal void ReplaceWith(IEnumerable<T> items)
		{
			this.Suspend();
			try
			{
				this.Clear();
				foreach (T item in items)
					this.Add(item);
			}
			finally
			{
				this.Resume();
			}
		}

		internal void Resume()
		{
			if (--_suspended == 0 && _changed)
				this.Commit();
		}

		internal void Suspend()
		{
			_suspended++;
		}

		protected override void InsertItem(int index, T item)
		{
			if (item != null && !this.Contains(item))
				base.InsertItem(index, item);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);

			if (_suspended > 0)
				_changed = true;
			else
				this.Commit();
		}

		private void Commit()
		{
			_changed = false;
			if (_previous.Count == this.Count && !_previous.Where((item, i) => item != this[i]).Any())
				return;

			List<T> previous = _previous;
			_previous = new List<T>(this);

			if (this.Changed != null)
				this.Changed(previous);
		}
	}

	public class SelectedCellsCollection : SelectionCollection<Cell>
	{
		internal SelectedCellsCollection() { }

		internal SelectedCellsCollection(IEnumerable<Cell> items) : base(items) { }
	}

	public class SelectedRowsCollection : SelectionCollection<Row>
	{
		internal SelectedRowsCollection() { }

		internal SelectedRowsCollection(IEnumerable<Row> items) : base(items) { }
	}

	public class SelectedColumnsCollection : SelectionCollection<Column>
	{
		internal SelectedColumnsCollection() { }

		internal SelectedColumnsCollection(IEnumerable<Column> items) : base(items) { }
	}

	#endregion // Selection collections

	#region Event arguments

	public class SelectionCollectionChangedEventArgs<T> : EventArgs
	{
		internal SelectionCollectionChangedEventArgs(T previouslySelectedItems, T newSelectedItems)
		{
			this.PreviouslySelectedItems = previouslySelectedItems;
			this.NewSelectedItems = newSelectedItems;
		}

		public T NewSelectedItems { get; private set; }

		public T PreviouslySelectedItems { get; private set; }
	}

	public class BeginEditingCellEventArgs : CancelEventArgs
	{
		public Cell Cell { get; internal set; }
	}

	public class ExitEditingCellEventArgs : CancelEventArgs
	{
		public Cell Cell { get; internal set; }

		public bool EditingCanceled { get; internal set; }

		public object NewValue { get; set; }

		/// <summary>When set, the new value is not written to the data item.</summary>
		public bool PreventEvaluateBindings { get; set; }
	}

	public class CellExitedEditingEventArgs : EventArgs
	{
		public Cell Cell { get; internal set; }
	}

	/// <summary>Raised when the data item refused the edited value; the cell stays in edit mode.</summary>
	public class CellValidationErrorEventArgs : EventArgs
	{
		public Cell Cell { get; internal set; }

		public object Error { get; internal set; }
	}

	public class ColumnAutoGeneratedEventArgs : EventArgs
	{
		public ColumnBase Column { get; set; }
	}

	public class SortingCancellableEventArgs : CancelEventArgs
	{
		public Column Column { get; internal set; }
	}

	public class HandleableObjectGenerationEventArgs : EventArgs
	{
		public bool Handled { get; set; }

		public object NewObject { get; set; }

		public Type ObjectType { get; set; }
	}

	#endregion // Event arguments
}
