// Stand-in for the maker's grid library: the controls that show cells, the per-row panel of cell controls and the rows panel that lays out the rows in view. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Infragistics.Controls.Grids.Primitives
{
	/// <summary>Shows one cell: a border around its content, marked when the cell is selected or active.</summary>
	public abstract class CellControlBase : ContentControl
	{
		private static readonly Brush SelectedBrush = new SolidColorBrush(Color.FromArgb(0x40, 0x33, 0x99, 0xFF));

		static CellControlBase()
		{
			FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
			FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
			content.SetValue(HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
			content.SetValue(VerticalAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));
			border.AppendChild(content);

			// a key of its own keeps the content control's theme template from replacing this one
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CellControlBase), new FrameworkPropertyMetadata(typeof(CellControlBase)));
			// This stub builds the cell template in code, as a border around a content presenter,
			// and marks selection and the active cell by setting Background and BorderBrush in
			// UpdateState. The library's cell controls take their templates from the theme styles
			// it ships instead.
			TemplateProperty.OverrideMetadata(typeof(CellControlBase), new FrameworkPropertyMetadata(new ControlTemplate(typeof(CellControlBase)) { VisualTree = border }));
			BorderBrushProperty.OverrideMetadata(typeof(CellControlBase), new FrameworkPropertyMetadata(Brushes.LightGray));
			BorderThicknessProperty.OverrideMetadata(typeof(CellControlBase), new FrameworkPropertyMetadata(new Thickness(0, 0, 1, 1)));
			PaddingProperty.OverrideMetadata(typeof(CellControlBase), new FrameworkPropertyMetadata(new Thickness(3, 1, 3, 1)));
			VerticalContentAlignmentProperty.OverrideMetadata(typeof(CellControlBase), new FrameworkPropertyMetadata(VerticalAlignment.Center));
			FocusableProperty.OverrideMetadata(typeof(CellControlBase), new FrameworkPropertyMetadata(false));
		}

		public CellBase Cell { get; internal set; }

		internal virtual bool IsSelectedState
		{
			get { return this.Cell != null && (this.Cell.IsSelected || (this.Cell.Column != null && this.Cell.Column.IsSelected)); }
		}

		internal virtual void Release()
		{
			if (this.Cell != null && this.Cell.Control == this)
				this.Cell.Control = null;
		}

		internal void UpdateState(XamGrid grid)
		{
			if (this.IsSelectedState)
				this.Background = SelectedBrush;
			else
				this.ClearValue(BackgroundProperty);

			if (this.Cell != null && grid.ActiveCell == this.Cell)
				this.BorderBrush = Brushes.Black;
			else
				this.ClearValue(BorderBrushProperty);
		}
	}

	/// <summary>Shows a data cell through its column's content provider, or the cell's editor while it is edited.</summary>
	public class CellControl : CellControlBase
	{
		private FrameworkElement _display;

		internal CellControl(Cell cell)
		{
			this.Cell = cell;
			this.Provider = cell.Column.GenerateContentProvider();
			this.DataContext = cell.Row.Data;
			cell.Control = this;

			if (cell.Column.AllowToolTips != AllowToolTips.Never)
			{
				this.ToolTip = new ToolTip();
				this.ToolTipOpening += this.OnToolTipOpening;
			}

			this.ShowDisplay();
		}

		internal ColumnContentProviderBase Provider { get; private set; }

		internal override bool IsSelectedState
		{
			get { return base.IsSelectedState || ((Row)this.Cell.Row).IsSelected; }
		}

		internal override void Release()
		{
			base.Release();
			if (this.Provider != null)
				this.Provider.ResetContent();
		}

		internal void ShowDisplay()
		{
			Cell cell = (Cell)this.Cell;
			if (_display == null)
				_display = this.Provider.ResolveDisplayElement(cell, this.Provider.GetCellBinding(cell));

			this.ClearValue(PaddingProperty);
			this.Content = _display;
			this.Provider.AdjustDisplayElement(cell);
		}

		internal void ShowEditor(FrameworkElement editor)
		{
			if (this.Provider.RemovePaddingDuringEditing)
				this.Padding = new Thickness();

			this.Content = editor;
		}

		private void OnToolTipOpening(object sender, ToolTipEventArgs e)
		{
			Cell cell = (Cell)this.Cell;
			XamGrid grid = cell.Row.Manager.Grid;
			bool overflow = cell.Column.AllowToolTips == AllowToolTips.Overflow && _display != null && _display.DesiredSize.Width > this.ActualWidth;

			if (!overflow && !cell.Column.ShouldAlwaysAllowToolTips(cell))
			{
				e.Handled = true;
				return;
			}

			ToolTip toolTip = (ToolTip)this.ToolTip;
			toolTip.Content = cell.Value;
			toolTip.ContentTemplate = cell.Column.ToolTipContentTemplate;
			Style style = grid.GetToolTipStyle(cell.Column);
			if (style != null)
				toolTip.Style = style;
		}
	}

	/// <summary>Shows a column's header; a click sorts, a drag moves the column and a drag of its right edge resizes it.</summary>
	public class HeaderCellControl : CellControlBase
	{
		internal HeaderCellControl(CellBase cell)
		{
			this.Cell = cell;
			cell.Control = this;
			Column column = cell.Column;
			this.HorizontalContentAlignment = column.HeaderTextHorizontalAlignment ?? HorizontalAlignment.Left;
			this.VerticalContentAlignment = column.HeaderTextVerticalAlignment ?? VerticalAlignment.Center;
			this.ContentTemplate = column.HeaderTemplate;

			XamGrid grid = cell.Row.Manager.Grid;
			string sort = grid.SortingSettings.SortedColumns.Contains(column) ? (column.SortDirection == System.ComponentModel.ListSortDirection.Ascending ? " \u25B2" : " \u25BC") : null;
			this.Content = column.HeaderTemplate != null ? (object)column.HeaderText : column.HeaderText + sort;
		}

		public Column Column
		{
			get { return this.Cell.Column; }
		}
	}

	/// <summary>The row selector of a data row.</summary>
	public class RowSelectorCellControl : CellControlBase
	{
		internal RowSelectorCellControl(Row row, RowSelectorSettings settings)
		{
			this.Cell = row.SelectorCell;
			ColumnContentProviderBase.SetControlStyle(this, settings.Style);
			if (settings.EnableRowNumbering)
				this.Content = row.Index + 1;
		}

		internal override bool IsSelectedState
		{
			get { return ((Row)this.Cell.Row).IsSelected; }
		}
	}

	/// <summary>The row selector's place in the header row.</summary>
	public class RowSelectorHeaderCellControl : CellControlBase
	{
		internal RowSelectorHeaderCellControl(RowSelectorSettings settings)
		{
			ColumnContentProviderBase.SetControlStyle(this, settings.HeaderStyle);
		}
	}

	#region RowPresenter
	// The cell controls of one row, side by side in the widths that the grid resolves.
	internal class RowPresenter : Panel
	{
		private static readonly Brush AlternateBrush = new SolidColorBrush(Color.FromArgb(0x10, 0, 0, 0));
		private readonly XamGrid _grid;
		private int _version = -1;
		private double[] _widths = new double[0];

		internal RowPresenter(RowBase row, XamGrid grid)
		{
			this.Row = row;
			_grid = grid;
		}

		internal RowBase Row { get; private set; }

		internal IEnumerable<CellControlBase> CellControls
		{
			get { return this.Children.OfType<CellControlBase>(); }
		}

		internal void Release()
		{
			foreach (CellControlBase control in this.CellControls)
				control.Release();

			this.Children.Clear();
			_version = -1;
		}

		// Rebuilds the cell controls when the grid's columns or settings changed, unless a cell of the row is being edited.
		internal void Verify()
		{
			if (_version == _grid.LayoutVersion || (_grid.CurrentEditCell != null && _grid.CurrentEditCell.Row == this.Row))
				return;

			this.Release();
			_version = _grid.LayoutVersion;

			bool isHeader = this.Row is HeaderRow;
			RowSelectorSettings selector = _grid.RowSelectorSettings;
			if (selector != null && selector.Visibility == Visibility.Visible)
				this.Children.Add(isHeader ? (UIElement)new RowSelectorHeaderCellControl(selector) : new RowSelectorCellControl((Row)this.Row, selector));

			foreach (Column column in _grid.VisibleColumns.Concat(new[] { _grid.FillerColumn }))
			{
				CellBase cell = this.Row.Cells[column];
				CellControlBase control = isHeader ? (CellControlBase)new HeaderCellControl(cell) : new CellControl((Cell)cell);

				if (column == _grid.FillerColumn && _grid.FillerColumnSettings != null)
					ColumnContentProviderBase.SetControlStyle(control, isHeader ? _grid.FillerColumnSettings.HeaderStyle : _grid.FillerColumnSettings.Style);

				this.Children.Add(control);
			}

			foreach (CellControlBase control in this.CellControls)
				control.UpdateState(_grid);

			this.InvalidateMeasure();
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			this.Background = this.Row.IsAlternateRow ? AlternateBrush : null;
			_widths = _grid.ResolveColumnWidths(availableSize.Width);

			Size desired = new Size();
			for (int i = 0; i < this.Children.Count; i++)
			{
				UIElement child = this.Children[i];
				double width = i < _widths.Length ? _widths[i] : 0;
				child.Measure(new Size(width, double.PositiveInfinity));
				desired.Width += width;
				desired.Height = Math.Max(desired.Height, child.DesiredSize.Height);
			}

			return desired;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			double x = 0;
			for (int i = 0; i < this.Children.Count && i < _widths.Length; i++)
			{
				this.Children[i].Arrange(new Rect(x, 0, _widths[i], finalSize.Height));
				x += _widths[i];
			}

			return finalSize;
		}
	}
	#endregion // RowPresenter

	/// <summary>Lays out the header row and the data rows in view, from the grid's vertical scroll position (a row index with a fraction).</summary>
	public class RowsPanel : Panel
	{
		private readonly Dictionary<RowBase, RowPresenter> _presenters = new Dictionary<RowBase, RowPresenter>();

		public RowsPanel()
		{
			this.FixedRowsTop = new Collection<RowBase>();
			this.FixedRowsBottom = new Collection<RowBase>();
			this.VisibleRows = new Collection<RowBase>();
			this.ClipToBounds = true;
		}

		public Collection<RowBase> FixedRowsBottom { get; private set; }

		public Collection<RowBase> FixedRowsTop { get; private set; }

		public XamGrid Grid { get; private set; }

		public bool MeasureCalled { get; set; }

		public Collection<RowBase> VisibleRows { get; private set; }

		internal IEnumerable<RowPresenter> Presenters
		{
			get { return _presenters.Values; }
		}

		internal void Attach(XamGrid grid)
		{
			if (grid == this.Grid)
				return;

			this.ReleaseAll();
			this.Grid = grid;
			this.InvalidateMeasure();
		}

		internal void ReleaseAll()
		{
			foreach (RowPresenter presenter in _presenters.Values)
				presenter.Release();

			_presenters.Clear();
			this.Children.Clear();
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			this.AttachToGrid();
		}

		// The panel serves the grid whose template holds it, or else the grid it lies in.
		private void AttachToGrid()
		{
			XamGrid grid = this.TemplatedParent as XamGrid;
			for (DependencyObject d = this; grid == null && d != null; d = VisualTreeHelper.GetParent(d))
				grid = d as XamGrid;

			if (grid != null)
				grid.AttachPanel(this);
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			this.MeasureCalled = true;
			if (this.Grid == null)
				this.AttachToGrid();

			this.FixedRowsTop.Clear();
			this.FixedRowsBottom.Clear();
			this.VisibleRows.Clear();

			XamGrid grid = this.Grid;
			if (grid == null)
				return new Size();

			XamGridRowsManager manager = grid.RowsManager;
			HashSet<RowBase> used = new HashSet<RowBase>();

			Size header = this.RenderRow(manager.HeaderRow, availableSize.Width);
			this.FixedRowsTop.Add(manager.HeaderRow);
			used.Add(manager.HeaderRow);

			IList<Row> rows = manager.Rows;
			double offset = grid.VerticalOffset;
			int first = Math.Max(0, Math.Min((int)offset, rows.Count - 1));
			double height = header.Height, width = header.Width;
			int fullRows = 0;

			for (int i = first; i < rows.Count && height < availableSize.Height; i++)
			{
				Size size = this.RenderRow(rows[i], availableSize.Width);
				this.VisibleRows.Add(rows[i]);
				used.Add(rows[i]);

				height += i == first ? size.Height * (1 - (offset - first)) : size.Height;
				width = Math.Max(width, size.Width);
				if (height <= availableSize.Height)
					fullRows++;
			}

			// let go of the rows that left the view (but not the one being edited)
			foreach (RowPresenter presenter in _presenters.Values.Where(p => !used.Contains(p.Row)).ToList())
			{
				if (grid.CurrentEditCell != null && grid.CurrentEditCell.Row == presenter.Row)
					continue;

				presenter.Release();
				_presenters.Remove(presenter.Row);
				this.Children.Remove(presenter);
			}

			grid.OnPanelMeasured(rows.Count, fullRows, width, availableSize.Width);

			return new Size(double.IsInfinity(availableSize.Width) ? width : availableSize.Width,
				double.IsInfinity(availableSize.Height) ? height : Math.Min(height, availableSize.Height));
		}

		/// <summary>Prepares and measures the presenter of a row; the row's height is at least its minimum row height.</summary>
		protected virtual Size RenderRow(RowBase row, double availableWidth)
		{
			RowPresenter presenter;
			if (!_presenters.TryGetValue(row, out presenter))
			{
				// This stub makes a presenter for each row and fresh cell controls for it, then
				// drops them when the row leaves the view. The library's grid reuses its cell
				// controls across rows instead.
				_presenters[row] = presenter = new RowPresenter(row, this.Grid);
				this.Children.Add(presenter);
			}

			presenter.Verify();
			presenter.Measure(new Size(availableWidth, double.PositiveInfinity));

			double height = Math.Max(presenter.DesiredSize.Height, row.MinimumRowHeight ?? 0);
			row.ActualHeight = height;
			return new Size(presenter.DesiredSize.Width, height);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			XamGrid grid = this.Grid;
			double x = grid == null ? 0 : -grid.HorizontalOffset;
			double y = 0;
			HashSet<RowBase> arranged = new HashSet<RowBase>();

			foreach (RowBase row in this.FixedRowsTop.Concat(this.VisibleRows))
			{
				if (row == this.VisibleRows.FirstOrDefault())
					y -= row.ActualHeight * (grid.VerticalOffset - Math.Floor(grid.VerticalOffset));

				RowPresenter presenter = _presenters[row];
				presenter.Arrange(new Rect(x, y, Math.Max(finalSize.Width - x, presenter.DesiredSize.Width), row.ActualHeight));
				arranged.Add(row);
				y += row.ActualHeight;
			}

			// a row kept for its editor is put out of view
			foreach (RowPresenter presenter in _presenters.Values.Where(p => !arranged.Contains(p.Row)))
				presenter.Arrange(new Rect(x, -presenter.DesiredSize.Height - finalSize.Height, presenter.DesiredSize.Width, presenter.DesiredSize.Height));

			return finalSize;
		}
	}
}
