/*
 * Declares a templated control for a span of non-working time on a timeline, carrying the span as
 * a read-only DateRange dependency property that starts as DateRange.Infinite. Only code in the
 * same assembly can assign the range, through the internal setter that writes through the property
 * key.
 */
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Represents the area occupied by non-working hours on a timeline.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Is entirely responsible for positioning and sizing itself
	/// appropriately based on the version of <see cref="TimelinePanel"/>
	/// in which it it nested along with a <see cref="DateRange"/>
	/// that it maintains.
	/// </para>
	/// </remarks>    
	public class NonWorkingTimeArea : Control
	{
		#region DateRange
		/// <summary>
		/// Registering through a DependencyPropertyKey makes the property read-only to outside
		/// code: SetValue with the public DateRangeProperty fails, and only holders of this key can
		/// write it.
		/// </summary>
		private static readonly DependencyPropertyKey DateRangePropertyKey =
			DependencyPropertyUtilities.RegisterReadOnly("DateRange",
				typeof(DateRange), typeof(NonWorkingTimeArea),
				DateRange.Infinite,
				new PropertyChangedCallback(NonWorkingTimeArea.OnDateRangeChanged));

		/// <summary>
		/// Identifies the <see cref="DateRange"/> dependency
		/// property.
		/// </summary>
		public static readonly DependencyProperty DateRangeProperty = DateRangePropertyKey.DependencyProperty;

		private static void OnDateRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			NonWorkingTimeArea instance = (NonWorkingTimeArea)d;

		}

		/// <summary>
		/// Returns the date range of the area, which is
		/// the range of time covered by the area.
		/// </summary>
		/// <seealso cref="DateRangeProperty"/>
		public DateRange DateRange
		{
			get
			{
				return (DateRange)this.GetValue(NonWorkingTimeArea.DateRangeProperty);
			}
			internal set
			{
				// Must write through the key rather than DateRangeProperty, because WPF rejects
				// SetValue on a read-only property's public identifier.
				this.SetValue(NonWorkingTimeArea.DateRangePropertyKey, value);
			}
		}
		#endregion //DateRange

		static NonWorkingTimeArea()
		{
			// Lets a theme style keyed to NonWorkingTimeArea supply the template; a Control
			// without a template draws nothing of its own.
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(NonWorkingTimeArea),
				new FrameworkPropertyMetadata(
					typeof(NonWorkingTimeArea)));
		}
	}
}
