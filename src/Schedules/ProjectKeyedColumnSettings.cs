using System.Windows;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Specifies settings for a keyed column.
	/// </summary>
	public class ProjectKeyedColumnSettings : ProjectColumnSettingsBase
	{
		#region Private Members

		private string _columnKey;

		#endregion //Private Members

		#region Constructor
		/// <summary>
		/// Creates an instance of the <b>ProjectKeyedColumnSettings</b> object.
		/// </summary>
		public ProjectKeyedColumnSettings()
		{
			_columnKey = (string)GetValue(ColumnKeyProperty);
		}
		#endregion //Constructor

		#region DependencyProperties

		#region ColumnKeyProperty

		/// <summary>
		/// Identifies the <see cref="ColumnKey"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ColumnKeyProperty = DependencyPropertyUtilities.Register(
				"ColumnKey"
				, typeof(string)
				, typeof(ProjectKeyedColumnSettings)
				, DependencyPropertyUtilities.CreateMetadata(null
					, new PropertyChangedCallback(ProjectKeyedColumnSettings.OnColumnKeyChanged))
			);

		private static void OnColumnKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectKeyedColumnSettings instance = (ProjectKeyedColumnSettings)d;
			instance._columnKey = (string)e.NewValue;

			// Notify listeners of the change
			instance.NotifyPropertyChanged(e);
		}

		#endregion // ColumnKeyProperty

		#endregion //DependencyProperties

		#region Public Properties

		#region ColumnKey

		/// <summary>
		/// Gets or sets the key of the column the keyed settings will apply to.
		/// </summary>
		public string ColumnKey
		{
			get { return (string)GetValue(ColumnKeyProperty); }
			set { SetValue(ColumnKeyProperty, value); }
		}
		#endregion // ColumnKey

		#endregion // Public Properties
	}
}
