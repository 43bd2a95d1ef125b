using System;
using System.ComponentModel;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows;
using System.Windows.Data;
using Infragistics;
using System.Collections.Generic;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Contains information about data that can be displayed in the columns of a <see cref="XamProjectGantt"/> control.
	/// </summary>
	/// <remarks>
	/// <para class="body">A project column definition is used to provide information about data that will be displayed by a column of the grid portion of a <see cref="XamProjectGantt"/> control. No matter what kind of data is stored as tasks, column data must be provided as strings.</para>
	/// <para class="body">The set of available built-in column definitions is stored in the <see cref="XamProjectGantt.DefaultColumnSettings"/> property. Each item in this collection corrensponds to a <see cref="ProjectColumnDefinition"/> instance with a <see cref="ProjectColumnDefinition.IsCustom"/> property that is set to <b>false</b>.</para>
	/// </remarks>
	/// <seealso cref="XamProjectGantt"/>
	public class ProjectColumnDefinition : PropertyChangeNotifierExtended
	{
		#region Member Variables

		private bool            _isCustom = true;
		private bool            _isUnbound;

		// Public Properties
		private bool?												_allowCaseSensitiveSort;
		private Type												_dataType;
		private string												_displayName;
		private bool?												_isFilterable;
		private bool?												_isReadOnly;
		private bool?												_isSortable;
		private string												_key;
		private object												_sortComparer;
		private IValueConverter                                     _valueConverter;
		private object                                              _valueConverterParameter;
		private IValueConverter                                     _editorValueConverter;
		private object                                              _editorValueConverterParameter;
		private DataTemplate   _unboundItemTemplate;
		private Func<IProjectTask,IProjectTask,int>					_taskSortComparison;

        #region Constants

        internal const bool         DefaultAllowCaseSensitiveSort       = true;

        #endregion //Constants

        #endregion //Member Variables

        #region Methods

        #region Base Class Override

        internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			if (sender == this)
			{
				switch (property)
				{
					case "IsCustom":
					case "Key":
					case "SortComparer":
						this.TaskSortComparison = null;
						break;
				}
			}

			base.OnSubObjectPropertyChanged(sender, property, extraInfo);
		}

		#endregion //Base Class Override

		#region IValueConverter Methods

		internal void InitializeValueConverter( IValueConverter converter, bool displayConverter, bool editConverter )
		{
			if ( displayConverter && converter != _valueConverter )
			{
				_valueConverter = converter;
				this.OnPropertyChanged( "ValueConverter" );
			}

			if ( editConverter && converter != _editorValueConverter )
			{
				_editorValueConverter = converter;
				this.OnPropertyChanged( "EditorValueConverter" );
			}

		}

		#endregion //IValueConverter Methods

		#region PropertyChangeNotifier Methods
		protected override bool SetField<T>(ref T member, T value, string propertyName)
		{
			if (this.IsCustom == false)
			{
				switch (propertyName)
				{
					case "Key":
					case "ValueConverter":
					case "ValueConverterParameter":
						throw new InvalidOperationException(Project.GetString("LE_InvalidBuiltInColumnDefinitionChange", propertyName));
				}
			}

			return base.SetField(ref member, value, propertyName);
		}
		#endregion //PropertyChangeNotifier Methods

		#region TaskSortComparison Methods
		private Func<IProjectTask,IProjectTask,int> CreateTaskSortComparison()
		{
			if (this.IsCustom == false)
			{
				if ( this.SortComparer == null )
				{
					switch (this.Key)
					{
						case ProjectTask.PredecessorsIdTextProperty:
							return ProjectTaskDependencyStringSortComparer.Predecessors.Compare;

						case ProjectTask.SuccessorsIdTextProperty:
							return ProjectTaskDependencyStringSortComparer.Successors.Compare;

						case ProjectTask.ResourcesTextProperty:
							return ProjectTaskResourceStringSortComparer.Instance.Compare;
					}
				}

				return ComparerHelper.CreateComparison<IProjectTask>(this.Key, this.SortComparer);
			}

			return null;
		}
		#endregion TaskSortComparison Methods

		#endregion //Methods

		#region Properties

		#region Public Properties

		#region AllowCaseSensitiveSort

		/// <summary>
		/// Gets or sets whether string sorting on the column will be case sensitive.
		/// </summary>
		/// <value>A nullable <see cref="bool"/> value determining if sorting will be case sensitive.</value>
		/// <remarks>
		/// <para class="body">The <b>AllowCaseSensitiveSort</b> property allows the developer to specify whether string sorting for a column will use a case sensitive comparer.</para>
		/// <para class="body">The <b>AllowCaseSensitiveSort</b> property is generally only relevant when the column displays text. When sorting is case sensitive, text-based values will be sorted taking case into account; that is, capital letters will sort differently than lower case letters. When sorting is case insensitive, capital letters will be treated as if they were the similar lower case letters.</para>
		/// <para class="body">This property is nullable to allow the view to default to an appropriate value for the column being used. By default, this value will be <b>true</b> for custom columns and <b>false</b> for built-in columns.</para>
		/// </remarks>
		/// <seealso cref="XamProjectGantt.DefaultColumnSettings"/>
        [DefaultValue(null)]
        public bool? AllowCaseSensitiveSort
		{
			get 
			{ 
				return _allowCaseSensitiveSort; 
			}
			set
			{
				this.SetField(ref _allowCaseSensitiveSort, value, "AllowCaseSensitiveSort");
			}
		}

		#endregion // AllowCaseSensitiveSort

		#region DataType

		/// <summary>
		/// Gets or sets the <see cref="Type"/> of the column's data.
		/// </summary>
		/// <value>The <see cref="Type"/> of the column's data.</value>
		/// <remarks>
		/// <para class="body">The <b>DataType</b> property allows developers to specify the underlying type of data that the column will provide.</para>
		/// </remarks>
		/// <seealso cref="XamProjectGantt.DefaultColumnSettings"/>
		[Browsable(false)]
		[DefaultValue(null)]
		public Type DataType
		{
			get { return _dataType; }
			set
			{
				this.SetField(ref _dataType, value, "DataType");
			}
		}
		#endregion // DataType

		#region DisplayName

		/// <summary>
		/// Gets or sets the text to be displayed for a column header in the grid.
		/// </summary>
		/// <value>The text to be displayed for the column header representing this column.</value>
		/// <remarks>
		/// <para class="body">The <b>DisplayName</b> property can be used to specify the text that should be displayed for column headers representing a specific column within a grid. Typically, developers would use this property in order to provide friendly names for columns that otherwise use developer-oriented names.</para>
		/// </remarks>
		[DefaultValue(null)]
		public string DisplayName
		{
			get { return _displayName; }
			set
			{
				if (this.SetField(ref _displayName, value, "DisplayName"))
					this.OnPropertyChanged("DisplayNameResolved");
			}
		}
		#endregion // DisplayName

		#region DisplayNameResolved

		/// <summary>
		/// Gets the text to be displayed for a column header in the grid combined with the key as fallback.
		/// </summary>
		/// <value>The resolved text to be displayed for the column header representing this column.</value>
		/// <remarks>
		/// <para class="body">The <b>DisplayNameResolved</b> property can be used to get the text that should be displayed for column headers representing a specific column within a grid. This resolves between the display name and the key properties.</para>
		/// </remarks>
		/// <seealso cref="DisplayName"/>
		/// <seealso cref="Key"/>
		public string DisplayNameResolved
		{
			get { return _displayName ?? _key; }
		}
		#endregion // DisplayNameResolved

		#region EditorValueConverter
		/// <summary>
		/// An <see cref="IValueConverter"/> that converts the value being displayed by the <see cref="XamGrid"/> editor into the target type specified by the <see cref="DataType"/>. If the value is not specified, the <see cref="ValueConverter"/> will be used instead.
		/// </summary>
		[DefaultValue(null)]
		public IValueConverter EditorValueConverter
		{
			get { return _editorValueConverter ; }
			set 
			{
				this.SetField(ref _editorValueConverter, value, "EditorValueConverter");
			}
		}

		#endregion //EditorValueConverter

		#region EditorValueConverterParameter
		/// <summary>
		/// An <see cref="Object"/> used when converting the value displayed by the Editor by the <see cref="EditorValueConverter"/>.
		/// </summary>  
		[DefaultValue(null)]
		public object EditorValueConverterParameter
		{
			get { return _editorValueConverterParameter ; }
			set 
			{
				this.SetField(ref _editorValueConverterParameter, value, "EditorValueConverterParameter");
			}
		}

		#endregion //EditorValueConverterParameter

		#region IsCustom

		/// <summary>
		/// Gets whether the column definition represents a custom column.
		/// </summary>
		/// <value>A <see cref="bool"/> value determining if this column definition is custom>.</value>
		/// <remarks>
		/// <para class="body">The <b>IsCustom</b> property allows the developer to determine if the column definition was provided by the developer as a custom definition. A column definition that is not custom refers to a built-in column type. (See <see cref="XamProjectGantt.DefaultColumnSettings"/> for the list of available built in column types.)</para>
		/// </remarks>
		/// <seealso cref="XamProjectGantt.DefaultColumnSettings"/>
		[Browsable(false)]
		public bool IsCustom
		{
			get { return _isCustom; }
			internal set
			{
				this.SetField(ref _isCustom, value, "IsCustom");
			}
		}
		#endregion // IsCustom

		#region IsFilterable

		/// <summary>
		/// Gets or sets whether records can be filtered on the column.
		/// </summary>
		/// <value>A nullable <see cref="bool"/> that determines filtering ability.</value>
		/// <remarks>
		/// <para class="body">The <b>IsFilterable</b> property allows developers to specify whether the records displayed by the timeline can be filtered based upon the data in the column. This property does not affect the availability of filtering in the view itself.</para>
		/// </remarks>
		[DefaultValue(null)]
		internal bool? IsFilterable
		{
			get { return _isFilterable; }
			set
			{
				this.SetField(ref _isFilterable, value, "IsFilterable");
			}
		}
		#endregion // IsFilterable

		#region IsReadOnly

		/// <summary>
		/// Gets or sets whether the column values are read only.
		/// </summary>
		/// <value>A nullable <see cref="bool"/> value determining if the column data is read only.</value>
		/// <remarks>
		/// <para class="body">The <b>IsReadOnly</b> property allows the developer to specify whether columns displaying values from this definition will be editable. If read only is false, editing will still depend upon the settings of the cell, the row, and the grid.</para>
		/// <para class="body">This property is nullable to allow the view to default to an appropriate value for the column being used. By default, the value will be <b>false</b> for custom columns and <b>true</b> for built-in columns.</para>
		/// </remarks>
		[DefaultValue(null)]
		public bool? IsReadOnly
		{
			get { return _isReadOnly; }
			set
			{
				this.SetField(ref _isReadOnly, value, "IsReadOnly");
			}
		}
		#endregion //IsReadOnly

		#region IsSortable

		/// <summary>
		/// Gets or sets whether records can be sorted on the column.
		/// </summary>
		/// <value>A nullable <see cref="bool"/> that determines sorting ability.</value>
		/// <remarks>
		/// <para class="body">The <b>IsSortable</b> property allows developers to specify whether the records projected by the grid can be sorted based upon the data in the column. This property does not affect the availability of sorting in the view itself.</para>
		/// </remarks>
		[DefaultValue(null)]
		public bool? IsSortable
		{
			get { return _isSortable; }
			set
			{
				this.SetField(ref _isSortable, value, "IsSortable");
			}
		}
		#endregion // IsSortable

		#region Key
		/// <summary>
		/// Gets or sets the key used to locate the data in a task to display.
		/// </summary>
		/// <value>A <see cref="string"/> representing the key of the column definition.</value>
		/// <remarks>
		/// <para class="body">The <b>Key</b> property is used to specify the property path identifying the value that will be displayed in a column that is created with this definition. Depending upon the type of class the record projected by the grid is, this could be a simple property, an attached property, or even an indexed property.</para>
		/// <para class="body">When the column definition represents an actual property of the projected record, it can be used in conjunction with the <see cref="IsCustom"/> property to identify built-in column definitions. (See <see cref="XamProjectGantt.DefaultColumnSettings"/> for the list of available built in column types.)</para>
		/// </remarks>
		/// <seealso cref="XamProjectGantt.DefaultColumnSettings"/>
		public string Key
		{
			get { return _key; }
			set
			{
				if (this.SetField(ref _key, value, "Key"))
					this.OnPropertyChanged("DisplayNameResolved");
			}
		}
		#endregion // Key

		#region SortComparer
		/// <summary>
		/// Gets or sets a custom sort comparer to use when sorting task data. The comparer must implement either <see cref="IComparer"/> or <see cref="IComparer{T}"/>, and should provide a type which can be compared (the type is reflected from the method. Typically, this would be either <see cref="Int32"/> or <see cref="String"/>) When this property is <b>null</b>, the sort comparer from the column used in the grid generating the layout will be used.
		/// </summary>
		/// <remarks>
		/// <para class="body"><b>SortComparer</b> property is used to specify the sorting behavior when sorting task records. This property will allow the developer to import the behavior into the timeline settings. Developers wishing to create their own comparers can refer to the standard comparer documentation located here: <see href="http://msdn.microsoft.com/en-us/library/system.collections.ienumerable.aspx"/></para>
		/// </remarks>
		[DefaultValue(null)]
		public object SortComparer
		{
			get { return _sortComparer; }
			set
			{
				this.SetField(ref _sortComparer, value, "SortComparer");
			}
		}
		#endregion // SortComparer

		#region ValueConverter
		/// <summary>
		/// An <see cref="IValueConverter"/> that is used to convert the task value to a string before displaying it to the user. If not specified, the <see cref="DataType"/> of the column will control how the data is converted in the cell.
		/// </summary>
		[DefaultValue(null)]
		public IValueConverter ValueConverter
		{
			get { return _valueConverter ; }
			set 
			{
				this.SetField(ref _valueConverter, value, "ValueConverter");
			}
		}

		#endregion //ValueConverter

		#region ValueConverterParameter
		/// <summary>
		/// An <see cref="Object"/> used when converting the value for display by the <see cref="ValueConverter"/>.
		/// </summary>  
		[DefaultValue(null)]
		public object ValueConverterParameter
		{
			get { return _valueConverterParameter ; }
			set 
			{
				this.SetField(ref _valueConverterParameter, value, "ValueConverterParameter");
			}
		}

		#endregion //ValueConverterParameter

		#endregion // Public Properties

		#region Internal Properties

		#region IsUnbound

		/// <summary>
		/// Internal property that is set to True when the column definition was created with a null or empty key.
		/// </summary>
		[Browsable(false)]
		internal bool IsUnbound
		{
			get 
			{
				return this._isUnbound;
			}
			set 
			{
				this.SetField( ref this._isUnbound, value, "IsUnbound" );
			}
		}


		#endregion //IsUnbound

		#region TaskSortComparison

		// Allows the tasks to be sorted directly using a sort comparison
		internal Func<IProjectTask, IProjectTask, int> TaskSortComparison
		{
			get 
			{
				if ( _taskSortComparison == null )
				{
					_taskSortComparison = this.CreateTaskSortComparison();
				}

				return _taskSortComparison; 
			}
			private set
			{
				this.SetField(ref _taskSortComparison, value, "TaskSortComparison");
			}
		}
		#endregion //TaskSortComparison

        internal DataTemplate UnboundItemTemplate
        {
            get { return _unboundItemTemplate; }
            set { this.SetField(ref _unboundItemTemplate, value, "UnboundItemTemplate"); }
        }
		#endregion //Internal Properties

		#endregion //Properties
	}
}
