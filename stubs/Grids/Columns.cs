// Stand-in for the maker's grid library: the grid's columns, their collection and widths. Written from its callers in src/.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using Infragistics.Controls.Grids.Primitives;

namespace Infragistics.Controls.Grids
{
	public enum ColumnWidthType { Auto, InitialAuto, Numeric, Star }

	public enum AllowToolTips { Never, Overflow, Always }

	/// <summary>A column's width: a number of pixels, a share of the free width (star) or sized to its content.</summary>
	[TypeConverter(typeof(ColumnWidthTypeConverter))]
	public struct ColumnWidth
	{
		public ColumnWidth(double value, bool isStar)
			: this(value, isStar ? ColumnWidthType.Star : ColumnWidthType.Numeric)
		{
		}

		internal ColumnWidth(double value, ColumnWidthType type)
		{
			this.Value = value;
			this.WidthType = type;
		}

		public double Value { get; private set; }

		public ColumnWidthType WidthType { get; private set; }

		public override string ToString()
		{
			switch (this.WidthType)
			{
				case ColumnWidthType.Star: return (this.Value == 1 ? "" : this.Value.ToString(CultureInfo.InvariantCulture)) + "*";
				case ColumnWidthType.Numeric: return this.Value.ToString(CultureInfo.InvariantCulture);
				default: return this.WidthType.ToString();
			}
		}
	}

	/// <summary>Describes the data field that a column shows.</summary>
	public class DataField
	{
		public string FormatString { get; set; }
	}

	/// <summary>Base of every column; it tells its layout's grid when it changes.</summary>
	public abstract class ColumnBase : DependencyObject, INotifyPropertyChanged
	{
		private string _key, _headerText;
		private DataTemplate _headerTemplate;
		private Type _dataType;
		private Visibility _visibility;

		public event PropertyChangedEventHandler PropertyChanged;

		public ColumnLayout ColumnLayout { get; internal set; }

		public Type DataType { get { return _dataType; } set { this.SetField(ref _dataType, value); } }

		public DataTemplate HeaderTemplate { get { return _headerTemplate; } set { this.SetField(ref _headerTemplate, value); } }

		public string HeaderText { get { return _headerText; } set { this.SetField(ref _headerText, value); } }

		/// <summary>While true, removing the column from its layout keeps its layout (and so its grid) until it is added back, and its selection and cells.</summary>
		public bool IsMoving { get; set; }

		public string Key { get { return _key; } set { this.SetField(ref _key, value); } }

		public Visibility Visibility { get { return _visibility; } set { this.SetField(ref _visibility, value); } }

		internal XamGrid Grid
		{
			get { return this.ColumnLayout == null ? null : this.ColumnLayout.Grid; }
		}

		protected void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (Equals(field, value))
				return;

			field = value;
			this.OnPropertyChanged(propertyName);
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));

			XamGrid grid = this.Grid;
			if (grid != null)
				grid.OnColumnChanged(this, propertyName);
		}
	}

	/// <summary>A column of cells; its content provider shows and edits them.</summary>
	public abstract class Column : ColumnBase
	{
		private ColumnWidth? _width;
		private double _minimumWidth, _maximumWidth = double.PositiveInfinity;
		private HorizontalAlignment? _headerHorizontal;
		private VerticalAlignment? _headerVertical;
		private IValueConverter _valueConverter;
		private object _valueConverterParameter;
		private DataTemplate _toolTipContentTemplate;

		protected Column()
		{
			this.IsMovable = this.IsResizable = this.IsSortable = this.IsFilterable = this.AllowCaseSensitiveSort = true;
		}

		public bool AllowCaseSensitiveSort { get; set; }

		public AllowToolTips AllowToolTips { get; set; }

		public DataField DataField
		{
			get { return new DataField { FormatString = this.FormatString }; }
		}

		/// <summary>The format that the column's value is shown with, unless <see cref="FormatStringResolved"/> says otherwise.</summary>
		public string FormatString { get; set; }

		protected internal virtual string FormatStringResolved
		{
			get { return this.FormatString; }
		}

		public HorizontalAlignment? HeaderTextHorizontalAlignment { get { return _headerHorizontal; } set { this.SetField(ref _headerHorizontal, value); } }

		public VerticalAlignment? HeaderTextVerticalAlignment { get { return _headerVertical; } set { this.SetField(ref _headerVertical, value); } }

		public bool IsFilterable { get; set; }

		public bool IsMovable { get; set; }

		public bool IsResizable { get; set; }

		public bool IsSortable { get; set; }

		/// <summary>Whether the column is in its grid's selected columns; setting it adds or removes it there.</summary>
		public bool IsSelected
		{
			get { return this.Grid != null && this.Grid.SelectionSettings.SelectedColumns.Contains(this); }
			set
			{
				XamGrid grid = this.Grid;
				if (grid == null || value == this.IsSelected)
					return;

				if (value)
					grid.SelectColumn(this, InvokeAction.Code);
				else
					grid.SelectionSettings.SelectedColumns.Remove(this);
			}
		}

		public double MaximumWidth { get { return _maximumWidth; } set { this.SetField(ref _maximumWidth, value); } }

		public double MinimumWidth { get { return _minimumWidth; } set { this.SetField(ref _minimumWidth, value); } }

		/// <summary>The comparer (an IComparer) used when the column is sorted through a list that accepts one.</summary>
		public object SortComparer { get; set; }

		public DataTemplate ToolTipContentTemplate { get { return _toolTipContentTemplate; } set { this.SetField(ref _toolTipContentTemplate, value); } }

		public IValueConverter ValueConverter { get { return _valueConverter; } set { this.SetField(ref _valueConverter, value); } }

		public object ValueConverterParameter { get { return _valueConverterParameter; } set { this.SetField(ref _valueConverterParameter, value); } }

		public ColumnWidth? Width { get { return _width; } set { this.SetField(ref _width, value); } }

		internal ListSortDirection SortDirection { get; set; }

		protected internal abstract ColumnContentProviderBase GenerateContentProvider();

		internal virtual bool ShouldAlwaysAllowToolTips(CellBase cell)
		{
			return this.AllowToolTips == AllowToolTips.Always;
		}
	}

	/// <summary>A column whose cells can be edited.</summary>
	public abstract class EditableColumn : Column
	{
		private Style _editorStyle;

		public Style EditorStyle { get { return _editorStyle; } set { this.SetField(ref _editorStyle, value); } }

		public IValueConverter EditorValueConverter { get; set; }

		public object EditorValueConverterParameter { get; set; }

		public bool IsReadOnly { get; set; }
	}

	/// <summary>An editable column whose display and editor come from its own content provider.</summary>
	public abstract class CustomDisplayEditableColumn : EditableColumn
	{
	}

	public class TextColumn : EditableColumn
	{
		protected internal override ColumnContentProviderBase GenerateContentProvider()
		{
			return new TextColumnContentProvider();
		}
	}

	public class CheckBoxColumn : EditableColumn
	{
		protected internal override ColumnContentProviderBase GenerateContentProvider()
		{
			return new CheckBoxColumnContentProvider();
		}
	}

	public abstract class ComboBoxColumn : EditableColumn
	{
	}

	/// <summary>A column bound to no field: its cells show <see cref="ItemTemplate"/> over the row's data item (as RowData).</summary>
	public class UnboundColumn : Column
	{
		private DataTemplate _itemTemplate;

		public DataTemplate ItemTemplate { get { return _itemTemplate; } set { this.SetField(ref _itemTemplate, value); } }

		protected internal override ColumnContentProviderBase GenerateContentProvider()
		{
			return new UnboundColumnContentProvider();
		}
	}

	/// <summary>The grid's own last column, which takes up the width that the other columns leave.</summary>
	public class FillerColumn : Column
	{
		internal FillerColumn()
		{
		}

		protected internal override ColumnContentProviderBase GenerateContentProvider()
		{
			return new UnboundColumnContentProvider();
		}
	}

	/// <summary>The layout of a grid's columns.</summary>
	public class ColumnLayout : ColumnBase
	{
		internal ColumnLayout(XamGrid grid)
		{
			this.Grid = grid;
			this.Columns = new ColumnBaseCollection(this);
		}

		public ColumnBaseCollection Columns { get; private set; }

		public new XamGrid Grid { get; private set; }
	}

	/// <summary>The columns of a layout; each column added knows its layout.</summary>
	public class ColumnBaseCollection : ObservableCollection<ColumnBase>
	{
		private readonly ColumnLayout _owner;

		internal ColumnBaseCollection(ColumnLayout owner)
		{
			_owner = owner;
		}

		public ColumnBase this[string key]
		{
			get { return this.FirstOrDefault(c => c.Key == key); }
		}

		protected override void ClearItems()
		{
			foreach (ColumnBase column in this)
				column.ColumnLayout = null;

			base.ClearItems();
		}

		protected override void InsertItem(int index, ColumnBase item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			item.ColumnLayout = _owner;
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			if (!this[index].IsMoving)
				this[index].ColumnLayout = null;
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, ColumnBase item)
		{
			this[index].ColumnLayout = null;
			item.ColumnLayout = _owner;
			base.SetItem(index, item);
		}
	}
}

namespace Infragistics.Controls.Grids.Primitives
{
	/// <summary>Converts a <see cref="ColumnWidth"/> to and from text: "Auto", "InitialAuto", "120", "*" or "2*".</summary>
	public class ColumnWidthTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null)
				return base.ConvertFrom(context, culture, value);

			text = text.Trim();
			ColumnWidthType type;
			if (Enum.TryParse(text, true, out type) && (type == ColumnWidthType.Auto || type == ColumnWidthType.InitialAuto))
				return new ColumnWidth(0, type);

			if (text.EndsWith("*"))
			{
				string factor = text.Substring(0, text.Length - 1);
				return new ColumnWidth(factor.Length == 0 ? 1 : double.Parse(factor, CultureInfo.InvariantCulture), true);
			}

			return new ColumnWidth(double.Parse(text, CultureInfo.InvariantCulture), false);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is ColumnWidth)
				return value.ToString();

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
