// Stand-in for the maker's grid library: rows, cells, the rows manager that makes one row per item of the items source, and the data manager over that source. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Controls.Grids.Primitives;

namespace Infragistics.Controls.Grids
{
	public enum RowType { DataRow, HeaderRow }

	/// <summary>A row of the grid; <see cref="Cells"/> makes its cells on demand.</summary>
	public abstract class RowBase
	{
		internal RowBase(XamGridRowsManager manager, object data)
		{
			this.Manager = manager;
			this.Data = data;
			this.Cells = new CellBaseCollection(this);
		}

		public double ActualHeight { get; set; }

		public CellBaseCollection Cells { get; private set; }

		public ColumnLayout ColumnLayout
		{
			get { return this.Manager.ColumnLayout; }
		}

		public object Data { get; private set; }

		public bool IsAlternateRow
		{
			get { return this.Index % 2 == 1; }
		}

		public double? MinimumRowHeight { get; set; }

		internal int Index { get; set; }

		internal XamGridRowsManager Manager { get; private set; }

		internal abstract CellBase CreateCell(Column column);
	}

	/// <summary>A row for one data item.</summary>
	public class Row : RowBase
	{
		private CellBase _selectorCell;

		internal Row(XamGridRowsManager manager, object data)
			: base(manager, data)
		{
		}

		public bool IsSelected
		{
			get { return this.Manager.Grid.SelectionSettings.SelectedRows.Contains(this); }
		}

		/// <summary>The cells of the visible columns, in their order.</summary>
		public IList<CellBase> VisibleCells
		{
			get { return this.Manager.Grid.VisibleColumns.Select(c => this.Cells[c]).ToList().AsReadOnly(); }
		}

		internal CellBase SelectorCell
		{
			get { return _selectorCell ?? (_selectorCell = new CellBase(this, null)); }
		}

		internal override CellBase CreateCell(Column column)
		{
			return new Cell(this, column);
		}
	}

	/// <summary>The row of column headers.</summary>
	public class HeaderRow : RowBase
	{
		internal HeaderRow(XamGridRowsManager manager)
			: base(manager, null)
		{
		}

		internal override CellBase CreateCell(Column column)
		{
			return new CellBase(this, column);
		}
	}

	/// <summary>The cells of a row, one per column, made when first asked for.</summary>
	public class CellBaseCollection : IEnumerable<CellBase>
	{
		private readonly RowBase _row;
		private readonly Dictionary<Column, CellBase> _cells = new Dictionary<Column, CellBase>();

		internal CellBaseCollection(RowBase row)
		{
			_row = row;
		}

		public CellBase this[Column column]
		{
			get
			{
				if (column == null)
					throw new ArgumentNullException("column");

				CellBase cell;
				if (!_cells.TryGetValue(column, out cell))
					_cells[column] = cell = _row.CreateCell(column);

				return cell;
			}
		}

		public IEnumerator<CellBase> GetEnumerator()
		{
			return _cells.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	/// <summary>A cell: the meeting of a row and a column.</summary>
	public class CellBase
	{
		internal CellBase(RowBase row, Column column)
		{
			this.Row = row;
			this.Column = column;
		}

		public Column Column { get; private set; }

		public CellControlBase Control { get; internal set; }

		public virtual bool IsSelected
		{
			get { return false; }
		}

		public RowBase Row { get; private set; }
	}

	/// <summary>A data cell: its value is the column's field of the row's data item.</summary>
	public class Cell : CellBase
	{
		internal Cell(Row row, Column column)
			: base(row, column)
		{
		}

		public Style EditorStyleResolved
		{
			get
			{
				EditableColumn column = this.Column as EditableColumn;
				return column == null ? null : column.EditorStyle;
			}
		}

		public override bool IsSelected
		{
			get { return this.Row.Manager.Grid.SelectionSettings.SelectedCells.Contains(this); }
		}

		public object Value
		{
			get { return this.Column is UnboundColumn || this.Column is FillerColumn ? null : ValueAccessor.Read(this.Row.Data, this.Column.Key); }
		}
	}

	#region ValueAccessor
	// Reads and writes a field of a data item through a binding, so paths with indexers work as they do in the cells.
	internal sealed class ValueAccessor : DependencyObject
	{
		private static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ValueAccessor));

		internal static object Read(object data, string path)
		{
			if (data == null || string.IsNullOrEmpty(path))
				return null;

			ValueAccessor accessor = new ValueAccessor();
			BindingOperations.SetBinding(accessor, ValueProperty, new Binding(path) { Source = data, Mode = BindingMode.OneTime });
			return accessor.GetValue(ValueProperty);
		}

		/// <summary>Writes the value; returns the error that the binding met, or null.</summary>
		internal static object Write(object data, string path, object value)
		{
			ValueAccessor accessor = new ValueAccessor();
			BindingExpression expression = (BindingExpression)BindingOperations.SetBinding(accessor, ValueProperty,
				new Binding(path) { Source = data, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.Explicit, ValidatesOnExceptions = true });
			accessor.SetCurrentValue(ValueProperty, value);
			expression.UpdateSource();
			return expression.HasError ? expression.ValidationError.ErrorContent ?? "error" : null;
		}
	}
	#endregion // ValueAccessor
}

namespace Infragistics.Controls.Grids.Primitives
{
	/// <summary>Keeps the list of the source's items and finds an item's index in it.</summary>
	public class DataManagerBase
	{
		private readonly List<object> _records = new List<object>();

		internal DataManagerBase(IEnumerable source)
		{
			this.Source = source;
			this.Refresh();
		}

		internal IList<object> Records
		{
			get { return _records; }
		}

		internal IEnumerable Source { get; private set; }

		public int ResolveIndexForRecord(object record)
		{
			return _records.IndexOf(record);
		}

		internal void Refresh()
		{
			_records.Clear();
			foreach (object item in this.Source)
				_records.Add(item);
		}
	}

	/// <summary>Makes one row per item of the items source and keeps the root column layout.</summary>
	public class XamGridRowsManager
	{
		private readonly List<Row> _rows = new List<Row>();
		private IEnumerable _itemsSource;

		protected internal XamGridRowsManager(XamGrid grid)
		{
			if (grid == null)
				throw new ArgumentNullException("grid");

			this.Grid = grid;
			this.ColumnLayout = new ColumnLayout(grid);
			this.HeaderRow = new HeaderRow(this);
			this.Rows = new ReadOnlyCollection<Row>(_rows);
		}

		public ColumnLayout ColumnLayout { get; private set; }

		public DataManagerBase DataManager { get; private set; }

		public XamGrid Grid { get; private set; }

		public HeaderRow HeaderRow { get; private set; }

		public IEnumerable ItemsSource
		{
			get { return _itemsSource; }
			set
			{
				if (value == _itemsSource)
					return;

				INotifyCollectionChanged notifier = _itemsSource as INotifyCollectionChanged;
				if (notifier != null)
					notifier.CollectionChanged -= this.OnSourceCollectionChanged;

				ICollectionView view = _itemsSource as ICollectionView;
				if (view != null)
					view.CurrentChanged -= this.OnSourceCurrentChanged;

				_itemsSource = value;
				this.DataManager = value == null ? null : new DataManagerBase(value);

				notifier = value as INotifyCollectionChanged;
				if (notifier != null)
					notifier.CollectionChanged += this.OnSourceCollectionChanged;

				view = value as ICollectionView;
				if (view != null)
					view.CurrentChanged += this.OnSourceCurrentChanged;

				this.BuildRows();
			}
		}

		public ReadOnlyCollection<Row> Rows { get; private set; }

		/// <summary>Makes the column for a field of the given type: check boxes for booleans, text otherwise.</summary>
		internal virtual ColumnBase CreateColumn(string key, Type dataType)
		{
			Type type = dataType == null ? null : Nullable.GetUnderlyingType(dataType) ?? dataType;
			Column column = type == typeof(bool) ? (Column)new CheckBoxColumn() : new TextColumn();
			column.Key = key;
			column.DataType = dataType;
			return column;
		}

		private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (this.DataManager != null)
				this.DataManager.Refresh();

			this.BuildRows();
		}

		// The row of a collection view's current item becomes the active row.
		private void OnSourceCurrentChanged(object sender, EventArgs e)
		{
			object item = ((ICollectionView)sender).CurrentItem;
			if (item != null)
				this.Grid.ActiveItem = item;
		}

		// Rebuilds the rows in the source's order, keeping the row of each item that stays.
		private void BuildRows()
		{
			Dictionary<object, Row> old = new Dictionary<object, Row>();
			foreach (Row row in _rows)
				if (row.Data != null)
					old[row.Data] = row;

			_rows.Clear();
			if (this.DataManager != null)
			{
				foreach (object item in this.DataManager.Records)
				{
					Row row;
					if (item == null || !old.TryGetValue(item, out row))
						row = new Row(this, item);
					else
						old.Remove(item);

					row.Index = _rows.Count;
					_rows.Add(row);
				}
			}

			this.Grid.OnRowsChanged(old.Values);
		}
	}
}
