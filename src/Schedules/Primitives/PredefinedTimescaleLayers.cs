// The layers of a timescale area (task bars, non-working time, drag previews) and their order; the gantt's own
// layers are in PredefinedGanttLayers. Written from its callers in src/ (GanttTimescaleArea.cs, GanttTaskBarDragManager.cs).
namespace Infragistics.Controls.Schedules.Primitives
{
	#region PredefinedTimescaleLayers Class

	/// <summary>
	/// Defines the layers used within a timescale area. From the bottom up: the non-working time, the bars and the
	/// drag layer (the gantt rows lie under all of them).
	/// </summary>
	internal static class PredefinedTimescaleLayers
	{
		#region Names
		/// <summary>
		/// The id of the <see cref="Bars"/> layer.
		/// </summary>
		public const string BarsName = "Bars";
		/// <summary>
		/// The id of the <see cref="DragLayer"/> layer.
		/// </summary>
		public const string DragLayerName = "DragLayer";
		/// <summary>
		/// The id of the <see cref="NonWorkingTime"/> layer.
		/// </summary>
		public const string NonWorkingTimeName = "NonWorkingTime";
		#endregion //Names

		#region Layers
		// As in PredefinedGanttLayers, the first list names the layers drawn over this one and the second those drawn
		// under it.

		/// <summary>
		/// The layer of the task bars.
		/// </summary>
		public static readonly Infragistics.Controls.Primitives.ElementLayerInfo Bars = new Infragistics.Controls.Primitives.ElementLayerInfo(BarsName,
			new string[] { DragLayerName },
			new string[] { NonWorkingTimeName, PredefinedGanttLayers.GanttRowsId });

		/// <summary>
		/// The layer of the previews shown while a bar or a link is dragged; measured after the bars.
		/// </summary>
		public static readonly Infragistics.Controls.Primitives.ElementLayerInfo DragLayer = new Infragistics.Controls.Primitives.ElementLayerInfo(DragLayerName,
			new string[0],
			new string[] { BarsName, NonWorkingTimeName, PredefinedGanttLayers.GanttRowsId, PredefinedGanttLayers.TaskDependencyLinesId },
			new string[0],
			new string[] { BarsName });

		/// <summary>
		/// The layer that shades the non-working time.
		/// </summary>
		public static readonly Infragistics.Controls.Primitives.ElementLayerInfo NonWorkingTime = new Infragistics.Controls.Primitives.ElementLayerInfo(NonWorkingTimeName,
			new string[] { BarsName, PredefinedGanttLayers.TaskDependencyLinesId, DragLayerName },
			new string[] { PredefinedGanttLayers.GanttRowsId });
		#endregion //Layers
	}

	#endregion //PredefinedTimescaleLayers Class
}
