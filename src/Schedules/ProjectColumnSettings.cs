using System;
using System.Windows;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// A grouping of settings that control the columns of a <see cref="XamProjectGantt"/> control.
	/// </summary>
	/// <seealso cref="XamProjectGantt.ColumnSettings"/>
	public abstract class ProjectColumnSettingsBase : ProjectSettingsBase
	{
		#region Member Variables

		private bool?				_allowHide;
		private bool?				_allowMove;
		private bool?				_allowResize;
		private bool?				_allowShow;
		private DataTemplate		_headerTemplate;
		private HorizontalAlignment? _headerTextHorizontalAlignment;
		private VerticalAlignment?	_headerTextVerticalAlignment;
		private bool?				_isReadOnly;
		private double?             _maxWidth;
		private double?				_minWidth;

		#endregion //Member Variables

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectColumnSettingsBase"/> class.
		/// </summary>
		/// <seealso cref="ProjectSettingsBase"/>
		protected ProjectColumnSettingsBase()
		{
			// Initialize all fields to the default values of their properties
			_allowHide				= (bool?)GetValue( AllowHideProperty );
			_allowMove				= (bool?)GetValue( AllowMoveProperty );
			_allowResize			= (bool?)GetValue( AllowResizeProperty );
			_allowShow				= (bool?)GetValue( AllowShowProperty );
			_headerTemplate			= (DataTemplate)GetValue( HeaderTemplateProperty );
			_headerTextHorizontalAlignment = (HorizontalAlignment?)GetValue( HeaderTextHorizontalAlignmentProperty );
			_headerTextVerticalAlignment   = (VerticalAlignment?)GetValue( HeaderTextVerticalAlignmentProperty );
			_isReadOnly             = (bool?)GetValue( IsReadOnlyProperty );
			_maxWidth				= (double?)GetValue( MaxWidthProperty );
			_minWidth				= (double?)GetValue( MinWidthProperty );
		}
		#endregion //Constructor

		#region DependencyProperties

		#region AllowHideProperty

		/// <summary>
		/// Identifies the <see cref="AllowHide"/> dependency property
		/// </summary>
		public static readonly DependencyProperty AllowHideProperty = DependencyPropertyUtilities.Register(
				"AllowHide"
				, typeof(bool?)
				, typeof(ProjectColumnSettingsBase)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectColumnSettingsBase.OnAllowHideChanged))
			);

		private static void OnAllowHideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._allowHide = (bool?)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // AllowHideProperty

		#region AllowMoveProperty

		/// <summary>
		/// Identifies the <see cref="AllowMove"/> dependency property
		/// </summary>
		public static readonly DependencyProperty AllowMoveProperty = DependencyPropertyUtilities.Register(
				"AllowMove"
				, typeof(bool?)
				, typeof(ProjectColumnSettingsBase)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectColumnSettingsBase.OnAllowMoveChanged))
			);

		private static void OnAllowMoveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._allowMove = (bool?)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // AllowMoveProperty

		#region AllowResizeProperty

		/// <summary>
		/// Identifies the <see cref="AllowResize"/> dependency property
		/// </summary>
		public static readonly DependencyProperty AllowResizeProperty = DependencyPropertyUtilities.Register(
				"AllowResize"
				, typeof(bool?)
				, typeof(ProjectColumnSettingsBase)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectColumnSettingsBase.OnAllowResizeChanged))
			);

		private static void OnAllowResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._allowResize = (bool?)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // AllowResizeProperty

		#region AllowShowProperty

		/// <summary>
		/// Identifies the <see cref="AllowShow"/> dependency property
		/// </summary>
		public static readonly DependencyProperty AllowShowProperty = DependencyPropertyUtilities.Register(
				"AllowShow"
				, typeof(bool?)
				, typeof(ProjectColumnSettingsBase)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectColumnSettingsBase.OnAllowShowChanged))
			);

		private static void OnAllowShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._allowShow = (bool?)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // AllowShowProperty

		#region HeaderTemplateProperty

		/// <summary>
		/// Identifies the <see cref="HeaderTemplate"/> dependency property
		/// </summary>
		public static readonly DependencyProperty HeaderTemplateProperty = DependencyPropertyUtilities.Register(
				"HeaderTemplate"
				, typeof(DataTemplate)
				, typeof(ProjectColumnSettingsBase)
				, null
				, new PropertyChangedCallback(ProjectColumnSettingsBase.OnHeaderTemplateChanged)
			);

		private static void OnHeaderTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._headerTemplate = (DataTemplate)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // HeaderTemplateProperty

		#region HeaderTextHorizontalAlignmentProperty

		/// <summary>
		/// Identifies the <see cref="HeaderTextHorizontalAlignment"/> dependency property
		/// </summary>
		public static readonly DependencyProperty HeaderTextHorizontalAlignmentProperty = DependencyPropertyUtilities.Register(
				"HeaderTextHorizontalAlignment"
				, typeof(HorizontalAlignment?)
				, typeof(ProjectColumnSettingsBase)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectColumnSettingsBase.OnHeaderTextHorizontalAlignmentChanged))
			);

		private static void OnHeaderTextHorizontalAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._headerTextHorizontalAlignment = (HorizontalAlignment?)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // HeaderTextHorizontalAlignmentProperty

		#region HeaderTextVerticalAlignmentProperty

		/// <summary>
		/// Identifies the <see cref="HeaderTextVerticalAlignment"/> dependency property
		/// </summary>
		public static readonly DependencyProperty HeaderTextVerticalAlignmentProperty = DependencyPropertyUtilities.Register(
				"HeaderTextVerticalAlignment"
				, typeof(VerticalAlignment?)
				, typeof(ProjectColumnSettingsBase)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectColumnSettingsBase.OnHeaderTextVerticalAlignmentChanged))
			);

		private static void OnHeaderTextVerticalAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._headerTextVerticalAlignment = (VerticalAlignment?)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // HeaderTextVerticalAlignmentProperty

		#region IsReadOnlyProperty

		/// <summary>
		/// Identifies the <see cref="IsReadOnly"/> dependency property
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyPropertyUtilities.Register(
				"IsReadOnly"
				, typeof(bool?)
				, typeof(ProjectColumnSettingsBase)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectColumnSettingsBase.OnIsReadOnlyChanged))
			);

		private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._isReadOnly = (bool?)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // IsReadOnlyProperty

		#region MaxWidthProperty

		/// <summary>
		/// Identifies the <see cref="MaxWidth"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MaxWidthProperty = DependencyPropertyUtilities.Register(
				"MaxWidth"
				, typeof(double?)
				, typeof(ProjectColumnSettingsBase)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectColumnSettingsBase.OnMaxWidthChanged))
			);

		private static void OnMaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._maxWidth = (double?)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // MaxWidthProperty

		#region MinWidthProperty

		/// <summary>
		/// Identifies the <see cref="MinWidth"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MinWidthProperty = DependencyPropertyUtilities.Register(
				"MinWidth"
				, typeof(double?)
				, typeof(ProjectColumnSettingsBase)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectColumnSettingsBase.OnMinWidthChanged))
			);

		private static void OnMinWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectColumnSettingsBase instance = (ProjectColumnSettingsBase)d;
			instance._minWidth = (double?)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // MinWidthProperty

		#endregion //DependencyProperties

		#region Methods
		internal ProjectColumnSettings Copy()
		{
			return (ProjectColumnSettings)this.MemberwiseClone();
		}
		#endregion Methods

		#region Public Properties

		#region AllowHide
		/// <summary>
		/// Gets or sets whether a column can be hidden by the user.
		/// </summary>
		/// <value>The <see cref="Nullable&lt;T&gt;"/> of Type Boolean value representing whether the column can be hidden or not.</value>
		/// <remarks>
		/// <para class="note"><b>Note:</b> The <see cref="AllowHide"/> property value will be ignored if the <see cref="XamProjectGantt.AllowColumnHiding"/> property is set to <b>None</b>.</para>
		/// <para class="body">Use the <b>AllowHide</b> property to conditionally prevent a column from being hidden while keeping hiding active on other columns.</para>
		/// </remarks>
		public bool? AllowHide
		{
            get { return (bool?)this.GetValue(AllowHideProperty); }
            set { this.SetValue(AllowHideProperty, value); }
		}
		#endregion // AllowHide

		#region AllowMove
		/// <summary>
		/// Gets or sets whether a column can be moved.
		/// </summary>
		/// <value>The <see cref="Nullable&lt;T&gt;"/> of Type Boolean value representing whether the column can be moved or not.</value>
		/// <remarks>
		/// <para class="note"><b>Note:</b> The <see cref="AllowMove"/> property value will be ignored if the <see cref="XamProjectGantt.AllowColumnMoving"/> property is set to <b>None</b>.</para>
		/// <para class="body">Use the <b>AllowMove</b> property to conditionally prevent a column from being moved while keeping moving active on other columns.</para>
		/// </remarks>
		public bool? AllowMove
		{
            get { return (bool?)this.GetValue(AllowMoveProperty); }
            set { this.SetValue(AllowMoveProperty, value); }
		}
		#endregion // AllowMove

		#region AllowResize
		/// <summary>
		/// Gets or sets whether a column can be resized.  This will apply to both explicit resizing via the columns chooser or resizing by the end user on the column headers.
		/// </summary>
		/// <value>The <see cref="Nullable&lt;T&gt;"/> of Type Boolean value representing whether the column can be resized or not.</value>
		/// <remarks>
		/// <para class="note"><b>Note:</b> The <see cref="AllowResize"/> property value will be ignored if the <see cref="XamProjectGantt.AllowColumnResizing"/> property is set to <b>None</b>.</para>
		/// <para class="body">Use the <b>AllowResize</b> property to conditionally prevent a column from being resized while keeping resizing active on other columns.</para>
		/// </remarks>
		public bool? AllowResize
		{
            get { return (bool?)this.GetValue(AllowResizeProperty); }
            set { this.SetValue(AllowResizeProperty, value); }
		}
		#endregion // AllowResize


		#region AllowShow
		/// <summary>
		/// Gets or sets whether a column can be shown by the user.
		/// </summary>
		/// <value>The <see cref="Nullable&lt;T&gt;"/> of Type Boolean value representing whether the column can be shown or not.</value>
		/// <remarks>
		/// <para class="note"><b>Note:</b> The <see cref="AllowShow"/> property value will be ignored if the <see cref="XamProjectGantt.AllowColumnHiding"/> property is set to <b>None</b>.</para>
		/// <para class="body">Use the <b>AllowShow</b> property to conditionally prevent a column from being shown while keeping showing active on other columns.</para>
		/// </remarks>
		public bool? AllowShow
		{
            get { return (bool?)this.GetValue(AllowShowProperty); }
            set { this.SetValue(AllowShowProperty, value); }
		}
		#endregion // AllowShow

		#region HeaderTemplate
		/// <summary>
		/// Gets or sets the <see cref="DataTemplate"/> used to display the header for a specific column.
		/// </summary>
		/// <value>The <see cref="DataTemplate"/> to be used when rendering the column header.</value>
		/// <remarks>
		/// <para class="body">Use the <b>HeaderTemplate</b> property to customize the header of an individual column. This differs from the <see cref="XamProjectGantt.ColumnHeaderTemplate"/> property in that, if set, <b>HeaderTemplate</b> will take precedence over the global <see cref="XamProjectGantt.ColumnHeaderTemplate"/>. This allows you to specify one template for all times and an additional template for specific columns if desired.</para>
		/// <para class="body">Use the <see cref="XamProjectGantt.ColumnHeaderTemplate"/> property to assign custom templates for individual headers.</para>
		/// </remarks>
		/// <seealso cref="XamProjectGantt.ColumnHeaderTemplate"/>
		public DataTemplate HeaderTemplate
		{
            get { return (DataTemplate)this.GetValue(HeaderTemplateProperty); }
            set { this.SetValue(HeaderTemplateProperty, value); }
		}
		#endregion // HeaderTemplate

		#region HeaderTextHorizontalAlignment

		/// <summary>
		/// Gets or sets the horizontal alignment of a column header text.
		/// </summary>
		/// <value>A <see cref="HorizontalAlignment"/> value determining the horizontal alignment.</value>
		/// <remarks>
		/// <para class="body">Use the <b>HeaderTextHorizontalAlignment</b> property to specify the horizontal position of the column header text.</para>
		/// </remarks>
		/// <seealso cref="HeaderTextVerticalAlignment"/>
		/// <seealso cref="HeaderTemplate"/>
		public HorizontalAlignment? HeaderTextHorizontalAlignment
		{
            get { return (HorizontalAlignment?)this.GetValue(HeaderTextHorizontalAlignmentProperty); }
            set { this.SetValue(HeaderTextHorizontalAlignmentProperty, value); }
		}
		#endregion // HeaderTextHorizontalAlignment

        #region HeaderTextVerticalAlignment

		/// <summary>
		/// Gets or sets the vertical alignment of a column header text.
		/// </summary>
		/// <value>A <see cref="VerticalAlignment"/> value determining the vertical alignment of the header text.</value>
		/// <remarks>
		/// <para class="body">Use the <b>HeaderTextVerticalAlignment</b> property to specify the vertical position of the column header text.</para>
		/// </remarks>
		/// <seealso cref="HeaderTextHorizontalAlignment"/>
		/// <seealso cref="HeaderTemplate"/>
		public VerticalAlignment? HeaderTextVerticalAlignment
		{
            get { return (VerticalAlignment?)this.GetValue(HeaderTextVerticalAlignmentProperty); }
            set { this.SetValue(HeaderTextVerticalAlignmentProperty, value); }
		}
		#endregion // HeaderTextVerticalAlignment

		#region IsReadOnly

		/// <summary>
		/// Gets or sets whether columns created with this definition are read only.
		/// </summary>
		/// <value>A <see cref="bool"/> determining if new columns created are read only.</value>
		/// <remarks>
		/// <para class="note"><b>Note:</b> This setting will be ignored if the data bound column created with this definition has its <see cref="DataGridColumn.IsReadOnly"/> property already set to <b>true</b>.</para>
		/// <para class="body">The <b>IsReadOnly</b> property allows the developer to specify whether the column will allow editing. This property should be used to prevent columns from being edited that otherwise would be editable. In other words, projected column definitions should not set this property to <b>false</b> in order to allow editing.</para>
		/// <para class="body">This property (when set to true) works in conjunction with the <see cref="DataColumnDefinition.IsReadOnly"/> property whereby the end result value would be true if both this and that property are true.</para>
		/// </remarks>
		public bool? IsReadOnly
		{
            get { return (bool?)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
		}
		#endregion // IsReadOnly

		#region MaxWidth

		/// <summary>
		/// Gets or sets the max width for columns created with this definition.
		/// </summary>
		/// <value>A <see cref="double"/> determining the max width of the column.</value>
		/// <remarks>
		/// <para class="note"><b>Note:</b> This setting will be ignored if the data bound column created with this definition has its <see cref="DataGridColumn.MaxWidth"/> property already set to a non-zero value.</para>
		/// <para class="body">The <b>MaxWidth</b> property allows the developer to control how wide the column will be permitted to become through user resizing.</para>
		/// </remarks>
		public double? MaxWidth
		{
			get { return (double?)this.GetValue(MaxWidthProperty); }
			set { this.SetValue(MaxWidthProperty, value); }
		}
		#endregion // MaxWidth

		#region MinWidth

		/// <summary>
		/// Gets or sets the min width for columns created with this definition.
		/// </summary>
		/// <value>A <see cref="double"/> determining the minimum width of the column.</value>
		/// <remarks>
		/// <para class="note"><b>Note:</b> This setting will be ignored if the data bound column created with this definition has its <see cref="DataGridColumn.MinWidth"/> property already set to a non-zero value.</para>
		/// <para class="body">The <b>MinWidth</b> property allows the developer to control how wide the column will be permitted to become through user resizing.</para>
		/// </remarks>
		public double? MinWidth
		{
			get { return (double?)this.GetValue(MinWidthProperty); }
			set { this.SetValue(MinWidthProperty, value); }
		}
		#endregion // MinWidth

		#endregion // Public Properties
	}

	/// <summary>
	/// Specifies settings for the columns of a <see cref="XamProjectGantt"/> control.
	/// </summary>
	public class ProjectColumnSettings : ProjectColumnSettingsBase
	{
		#region Constructor
		/// <summary>
		/// Creates an instance of the <b>ProjectColumnSettings</b> object.
		/// </summary>
		public ProjectColumnSettings()
		{
		}
		#endregion //Constructor
	}
}
