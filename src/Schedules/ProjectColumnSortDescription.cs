using System;
using System.ComponentModel;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Provides information about how the data in task should be sorted.
	/// </summary>
	/// <remarks>
	/// <para class="body">The <b>ProjectColumnSortDescription</b> object is used to store information about how a column is being sorted. This includes the key identifying the column by <see cref="ProjectColumnDefinition.Key"/> and the direction in which to sort in terms of a <see cref="ListSortDirection"/> value.</para>
	/// <para class="body">The keys of this collection can be provided by mapping the <see cref="DataColumnDefinition.Key"/> of a collection of custom columns passed to <see cref="XamProjectGantt.CreateLayout"/> to the record collection that is generated, or by a built-in column such as <see cref="ProjectTaskProperties.NameText"/> in order to map against a task created with <see cref="XamProjectGantt"/>.</para>
	/// <para class="body">This object will be used by the <see cref="XamProjectGantt.SortDescriptions"/> property to sort the tasks that are added to the grid portion of the gantt view.</para>
	/// </remarks>
	/// <seealso cref="XamProjectGantt.SortDescriptions"/>
	public class ProjectColumnSortDescription
	{
		#region Member Variables

		private bool        _isSealed;
               private string _columnKey;
		private ListSortDirection       _direction;

		#endregion //Member Variables

		#region Properties

		#region Public Properties

		#region ColumnKey

		/// <summary>
		/// Gets or sets the column key of the column by which to sort.
		/// </summary>
		/// <value>A <see cref="string"/> determining the sort key.</value>
		/// <remarks>
		/// <para class="body">The <b>ColumnKey</b> property is a string that specifies the column key used for sorting. This can be populated with a static key from <see cref="ProjectTaskProperties"/> such as <see cref="ProjectTaskProperties.NameText"/> or <see cref="ProjectTaskProperties.WorkTime"/>.</para>
		/// <para class="body">Alternate, developers can supply a column key for the <see cref="ColumnKey"/> property, which can be specified in bulk at the time the columns are cretead (either auto-generated or provided to the <see cref="ProjectColumnDefinition.Key"/> property) and then created by the <see cref="XamProjectGantt.CreateLayout"/> method.</para>
		/// </remarks>
		public string ColumnKey
		{
			get
			{
                return _columnKey;
			}
			set
			{
                VerifyNotSealed();
                _columnKey = value;
			}
		}
		#endregion // ColumnKey

		#region Direction

		/// <summary>
		/// Gets or sets the direction in which to sort the data.
		/// </summary>
		/// <value>A <see cref="ListSortDirection"/> value determining the sort direction.</value>
		/// <remarks>
		/// <para class="body">The <b>Direction</b> property is used to specify the direction of sorting for the data supplied via the <see cref="ColumnKey"/> property during sorting. This can be specified as either <see cref="ListSortDirection.Ascending"/> to specify sorting in an ascending direction, or by <see cref="ListSortDirection.Descending"/> to specify sorting in a descending direction.</para>
		/// </remarks>
		public ListSortDirection Direction
		{
			get
			{
				return _direction;
			}
			set
			{
                VerifyNotSealed();
				_direction = value;
			}
		}
		#endregion // Direction

        #region IsSealed

		/// <summary>
		/// Gets whether the projection and the associated projected columns are locked down.
		/// </summary>
		/// <value>A <see cref="bool"/> value indicating if the projection has been locked.</value>
		/// <remarks>
		/// <para class="body">The <b>IsSealed</b> property is used internally to indicate if the projections have been applied and the grid is no longer listening. This property will become sealed when the projections are being used by the grid, and are not available to be modified.</para>
		/// </remarks>
		public bool IsSealed
		{
			get
			{
				return _isSealed;
			}
		}
        #endregion // IsSealed

        #endregion // Public Properties

        #endregion // Properties
        #region Methods

        #region Internal Methods

        #region Seal

        /// <summary>
        /// Locks the settings down, preventing any changes from being made.
        /// </summary>
        /// <remarks>
        /// <para class="body">The <see cref="Seal"/> method specifically ensures that the settings object can no longer be modified, and subsequent modifications will cause an <see cref="InvalidOperationException"/> error to be generated.</para>
        /// </remarks>
        /// <seealso cref="IsSealed"/>
        internal void Seal()
        {
            this._isSealed = true;
        }
        #endregion // Seal

        #endregion // Internal Methods

        #region Private Methods

        #region VerifyNotSealed

        private void VerifyNotSealed()
        {
            if (this.IsSealed)
                throw new InvalidOperationException(Project.GetString("LE_InvalidChangeToSealedObject", this.GetType().Name));
        }
        #endregion // VerifyNotSealed

        #endregion // Private Methods

        #endregion // Methods
    }
}
