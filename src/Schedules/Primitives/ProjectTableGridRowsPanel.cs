using System.Windows.Controls;
using System.Windows;
using Infragistics.Controls.Grids;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Represents a custom panel implementation used internally by <see cref="ProjectTableGrid"/>.
    /// </summary>
    /// <remarks>
    /// <para class="body">You should not generally use this class directly in code.</para>
    /// </remarks>
    public class ProjectTableGridRowsPanel : Infragistics.Controls.Grids.Primitives.RowsPanel
    {
        #region Constructor
        /// <summary>
        /// Creates and initializes a new <see cref="ProjectTableGridRowsPanel"/>
        /// </summary>
        public ProjectTableGridRowsPanel()
        {
        }
        #endregion Constructor

        #region Base class overrides

        #region MeasureOverride

        /// <summary>
        /// Return the minimum required space for all items based on the current scroll position.
        /// </summary>
        /// <param name="availableSize">The size available in the host container.</param>
        /// <returns>The size required by the panel to display all of its rows based on the current scroll position.</returns>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            System.Windows.Size returnValue = base.MeasureOverride(availableSize);
            
            ProjectTableGrid grid = this.Grid as ProjectTableGrid;
            if (null != grid)
                grid.OnAfterRowsPanelMeasure(this, returnValue);

            return returnValue;
        }
        #endregion MeasureOverride

        #region RenderRow

        /// <summary>
        /// Overridden. Called when a row is being rendered at the current offset.
        /// </summary>
        /// <param name="row">The row being rendered.</param>
        /// <param name="availableWidth">The amount of space (in pixels) available to the row in which to render.</param>
        /// <returns>The Size portion required to place the Row.</returns>
        protected override System.Windows.Size RenderRow(RowBase row, double availableWidth)
        {
            ProjectTableGrid grid = this.Grid as ProjectTableGrid;
            if (null != grid)
                grid.OnBeforeRenderRow(row);

            System.Windows.Size returnValue = base.RenderRow(row, availableWidth);

            if (null != grid)
                returnValue = grid.OnAfterRenderRow(row, returnValue);

            return returnValue;
        }
        #endregion RenderRow

        #endregion Base class overrides
    }
}
