/*
 * Displays a caller-supplied child element in a popup placed relative to a target element, either
 * at a given point or pushed clear of an exclusion rectangle. The first Show builds the popup,
 * hooks its Opened and Closed events and the child's SizeChanged event, then opens it and computes
 * offsets; later Show calls only reopen and reposition. VerifyPopupOffsets runs after every Show
 * and on every child size change, so a resized child stays anchored to the same corner. Hide only
 * closes the popup so Show can reopen it, while Dispose detaches handlers and children and drops
 * the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;


namespace Infragistics.Controls.Primitives
{
	#region InfoTipHelper Class

	internal class InfoTipHelper
    {
		#region Member Variables

		/// <summary>
		/// Null until the first Show and again after Dispose; every member that touches it checks
		/// for null first.
		/// </summary>
		private Popup				_popup;
		private bool				_isHitTestVisible = true;
		private FrameworkElement	_placementTarget;
		private FrameworkElement	_child;
		private Rect				_exclusionRect;
		private Point				_relativePoint;
		private bool				_staysOpen			= true;
		private InfoTipPlacement	_placement;
		private DependencyObject	_rootVisual;
		private Panel				_popupParent;
		/// <summary>
		/// Optional hook applied last in VerifyPopupOffsets; it receives the child size, the
		/// computed rectangle and this helper, and the rectangle it returns supplies the final
		/// offsets.
		/// </summary>
		public Func<Size, Rect, InfoTipHelper, Rect> CustomCallback;

		// In browser interop mode, the root visual of the Popup's child must be a Grid. Otherwise, the Popup will show up incorrectly.
		private Grid				_popupRootChild;

		#endregion //Member Variables


		#region Constructors

		/// <summary>
		/// A null popupParent is allowed; the popup is then not added to any panel. Nothing visual
		/// is created until Show.
		/// </summary>
		internal InfoTipHelper( FrameworkElement child, FrameworkElement placementTarget, Panel popupParent, Rect exclusionRect, Point relativePoint, InfoTipPlacement placement )
		{
			CoreUtilities.ValidateNotNull( placementTarget, "placementTarget" );
			CoreUtilities.ValidateNotNull( child, "child" );

			_placementTarget = placementTarget;
			_exclusionRect = exclusionRect;
			_relativePoint = relativePoint;
			_child = child;
			_placement = placement;
			_popupParent = popupParent;
		}

		#endregion //Constructors


		#region Properties

		#region IsHitTestVisible

		internal bool IsHitTestVisible
		{
			get { return _isHitTestVisible; }
			set
			{
				// The value is stored even without a popup, so a popup created later by Show picks
				// it up for both the popup and its child.
				if ( value != _isHitTestVisible )
				{
					_isHitTestVisible = value;

					if ( null != _popup )
					{
						_popup.IsHitTestVisible = value;

						if ( null != _popup.Child )
							_popup.Child.IsHitTestVisible = value;
					}
				} 
			}
		}
		#endregion //IsHitTestVisible

		#region StaysOpen

		internal bool StaysOpen
		{
			get { return _staysOpen; }
			set
			{
				if ( value == _staysOpen )
					return;

				_staysOpen = value;

				if ( null != _popup )
					_popup.StaysOpen = value;
			}
		}

		#endregion //StaysOpen

		#endregion //Properties

		#region Events

		#region Opened

		public event EventHandler Opened;

		#endregion //Opened

		#region Closed

		public event EventHandler Closed;

		#endregion //Closed

		#endregion //Events

		#region Methods

		#region Hide

		public void Hide()
		{
			if ( _popup != null )
				_popup.IsOpen = false;
		} 
		#endregion //Hide


		#region Show

		public void Show()
		{
			// Built once; later calls skip straight to opening and repositioning.
			if ( null == _popup )
			{
				_popup = new Popup();
				_popup.Opened += this.OnPopupOpened;
				_popup.Closed += this.OnPopupClosed;

				if ( null != _popupParent )
					_popupParent.Children.Add( _popup );

				_popup.StaysOpen = _staysOpen;

				_popup.PlacementTarget = _placementTarget;
				_popup.Placement = PlacementMode.Relative;
				_popup.AllowsTransparency = true;

				_child.SizeChanged += this.OnChildSizeChanged;

				_rootVisual = PresentationUtilities.GetRootVisual( _placementTarget );

				UIElement child = _child;

				// In browser interop mode, the root visual of the Popup's child must be a Grid. Otherwise, the Popup will show up incorrectly.
				if ( BrowserInteropHelper.IsBrowserHosted )
				{
					_popupRootChild = new Grid();
					
					_popupRootChild.Background = Brushes.White;
					_popupRootChild.Children.Add( _child );

					child = _popupRootChild;
				}

				_popup.Child = child;

				_popup.IsHitTestVisible = _isHitTestVisible;
				child.IsHitTestVisible = _isHitTestVisible;
			}

			_popup.IsOpen = true;

			// Measuring with unbounded space yields the child's natural size, so offsets are right
			// before layout runs; OnChildSizeChanged corrects them if the size later differs.
			_child.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );
			this.VerifyPopupOffsets( _child.DesiredSize );
		} 
		#endregion //Show

		#region Dispose

		public void Dispose()
		{
			if ( _popup != null )
			{
				// Handlers come off before IsOpen is set to false, so closing during Dispose
				// raises no Closed event to subscribers.
				_child.SizeChanged -= this.OnChildSizeChanged;

				Popup popup = _popup;

				_popup = null;
				_rootVisual = null;

				popup.Closed -= this.OnPopupClosed;
				popup.Opened -= this.OnPopupOpened;

				popup.IsOpen = false;
				
				UIElement popupChild		= popup.Child;
				popup.Child					= null;

				// In browser interop mode, the root visual of the Popup's child must be a Grid. Otherwise, the Popup will show up incorrectly.
				if ( null != _popupRootChild )
					_popupRootChild.Children.Remove( _child );
				
				_popupRootChild = null;
			
				if ( null != _popupParent )
					_popupParent.Children.Remove( popup );

				// If the child's visual parent is a Decorator, its Child is cleared so the element
				// is detached from that parent too.
				if ( popupChild != null )
				{
					if ( VisualTreeHelper.GetParent( popupChild ) is Decorator )
						( VisualTreeHelper.GetParent( popupChild ) as Decorator ).Child = null;
				}
			}
		}
		#endregion //Dispose


		#region OnChildSizeChanged

		private void OnChildSizeChanged( object sender, SizeChangedEventArgs e )
		{
			this.VerifyPopupOffsets( e.NewSize );
		}
		#endregion //OnChildSizeChanged

		#region OnPopupClosed

		private void OnPopupClosed( object sender, object e )
		{
			// Also runs when the popup closes on its own, keeping IsOpen false before subscribers
			// are told.
			this.Hide();

			var closed = this.Closed;
			if ( null != closed )
				closed( this, EventArgs.Empty );
		}
		#endregion //OnPopupClosed

		#region OnPopupOpened

		private void OnPopupOpened( object sender, object e )
		{
			var opened = this.Opened;
			if ( null != opened )
				opened( this, EventArgs.Empty );
		}
		#endregion //OnPopupOpened

		#region VerifyPopupOffsets

		private void VerifyPopupOffsets( Size childSize )
		{
			if ( _popup == null )
				return;

			// Starts at the origin; an axis that no case below handles stays at 0.
			Rect popupRect = new Rect( 0, 0, childSize.Width, childSize.Height );

			switch ( _placement )
			{
				case InfoTipPlacement.UseRelativePoint:
				{
					popupRect.X = _relativePoint.X;
					break;
				}

				// The child's right edge sits at the point's X; its Y comes from the exclusion
				// rectangle in the second switch. With point (100,200), exclusion top 150 and a
				// 40x30 child, X = 100 - 40 = 60 and Y = min(200,150) - 30 = 120.
				case InfoTipPlacement.AboveExclusionAndLeftOfMouse:
				{
					popupRect.X = _relativePoint.X - childSize.Width;

					break;
				}

				// Mirrors the case above: X uses the lesser of the point's X and the exclusion's
				// left edge, and Y places the child's bottom at the point's Y.
				case InfoTipPlacement.LeftOfExclusionAndAboveMouse:
				{
					double left = _relativePoint.X;

					if ( !_exclusionRect.IsEmpty )
						left = Math.Min( left, _exclusionRect.Left );

					popupRect.X = left - childSize.Width;
					break;
				}
			}


			switch ( _placement )
			{

				case InfoTipPlacement.UseRelativePoint:
				{
					popupRect.Y = _relativePoint.Y;
					break;
				}

				case InfoTipPlacement.LeftOfExclusionAndAboveMouse:
				{
					popupRect.Y = _relativePoint.Y - childSize.Height;
					break;
				}

				case InfoTipPlacement.AboveExclusionAndLeftOfMouse:
				{
					double top = _relativePoint.Y;

					// An empty exclusion rectangle is ignored, leaving only the point.
					if ( !_exclusionRect.IsEmpty )
						top = Math.Min( top, _exclusionRect.Top );

					popupRect.Y = top - childSize.Height;
					break;
				}
			}

			if ( this.CustomCallback != null )
				popupRect = this.CustomCallback( childSize, popupRect, this );

			_popup.HorizontalOffset = popupRect.Left;
			_popup.VerticalOffset = popupRect.Top; 
		}
		#endregion //VerifyPopupOffsets

		#endregion //Methods
	}

	#endregion //InfoTipHelper Class
}
