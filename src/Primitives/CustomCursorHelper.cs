using System;
using System.Diagnostics;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;



namespace Infragistics.Controls.Primitives
{
	#region CustomCursorHelper

	internal class CustomCursorHelper
	{
		#region Member Variables

		private FrameworkElement					_element;
		private CursorSource						_currentSource;
		private Cursor								_customCursor;
		private Cursor								_fallbackCursor;
		private double?								_horizontalOffset;
		private double?								_verticalOffset;
		private bool								_watchElementEvents;
		private object								_oldLocalValue	= UnsetValue;
		private ToolTip								_toolTip;
		private AdornerLayer						_adornerLayer;
		private CursorAdorner						_adorner;
		private ContentControl						_cursorControl;
		private DataTemplate						_cursorTemplate;
		#endregion //Member Variables

		#region Constructor

		internal CustomCursorHelper( FrameworkElement element, bool watchElementEvents = true )
		{
			CoreUtilities.ValidateNotNull( element, "element" );

			_element = element;
			_watchElementEvents = watchElementEvents;
		}

		#endregion //Constructor

		#region Properties

		#region CurrentSource

		private CursorSource CurrentSource
		{
			get { return _currentSource; }
		} 

		#endregion //CurrentSource

		#region CursorTemplate

		public DataTemplate CursorTemplate
		{
			get { return _cursorTemplate; }
			set
			{
				if ( _cursorTemplate != value )
				{
					_cursorTemplate = value;
					this.VerifyCursorSource();
				}
			}
		}
		#endregion //CursorTemplate
		
		#region CustomCursor

		public Cursor CustomCursor
		{
			get { return _customCursor; }
			set
			{
				if ( _customCursor != value )
				{
					_customCursor = value;
					this.VerifyCursorSource();
				}
			}
		}

		#endregion //CustomCursor

		#region FallbackCursor

		public Cursor FallbackCursor
		{
			get { return _fallbackCursor; }
			set
			{
				if ( value != _fallbackCursor )
				{
					_fallbackCursor = value;
					this.VerifyCursorSource();
				}
			}			
		}

		#endregion //FallbackCursor

		#region HorizontalOffset

		public double? HorizontalOffset
		{
			get { return _horizontalOffset; }
			set { _horizontalOffset = value; }
		}

		#endregion //HorizontalOffset

		#region NeedsToShowCustomTemplate

		private bool NeedsToShowCustomTemplate
		{
			get
			{
				return _currentSource == CursorSource.CustomCursorTemplate &&
					(
						( _toolTip != null && !_toolTip.IsOpen ) ||
						( _adorner != null && _adorner.Parent == null )
					);
			}
		} 

		#endregion //NeedsToShowCustomTemplate

		#region VerticalOffset

		public double? VerticalOffset
		{
			get { return _verticalOffset; }
			set { _verticalOffset = value; }
		}

		#endregion //VerticalOffset

		#endregion //Properties

		#region Methods

		#region Public Methods

		#region Clear

		internal void Clear()
		{
			this.FallbackCursor	= null;
			this.CursorTemplate	= null;
			this.CustomCursor	= null;
		}

		#endregion //Clear	
    
		#region HideTemplate

		internal void HideTemplate()
		{
			if ( _toolTip != null )
			{
				_toolTip.IsOpen		= false;
				_toolTip.StaysOpen	= false;
			}

			if ( _adorner != null )
				_adornerLayer.Remove( _adorner );
		} 
		#endregion //HideTemplate

		#region Initialize

		internal bool Initialize( Cursor customCursor, DataTemplate cursorTemplate, Cursor fallbackCursor )
		{
			CursorSource oldSource = _currentSource;

			_customCursor		= customCursor;
			_cursorTemplate		= cursorTemplate;
			_fallbackCursor		= fallbackCursor;

			this.VerifyCursorSource();

			return
				oldSource != _currentSource ||
				this.NeedsToShowCustomTemplate;
		} 

		#endregion //Initialize
		
		#region ProcessMouseMove

		internal void ProcessMouseMove( MouseEventArgs e )
		{
			if ( _currentSource == CursorSource.CustomCursorTemplate )
			{
				if ( this.NeedsToShowCustomTemplate )
					this.ShowTemplate();

				this.InitializeOffset( e );
			}
		}

		#endregion //ProcessMouseMove

		#region ShowTemplate

		internal void ShowTemplate()
		{
			if ( this.CurrentSource == CursorSource.CustomCursorTemplate )
			{
				if ( _toolTip != null )
				{
					_toolTip.IsOpen = true;
					
					// The default popup animation for a popup is a fade. If we close the popup too quickly, while the popup is still animating, 
					// the popup will continue to animate, but its child will no longer be it it. As such, you will see an empty popup move over
					// the position of the previous popup.
					Popup popup = _toolTip.Parent as Popup;
					if ( popup != null)
						popup.PopupAnimation = PopupAnimation.None;
				}

				if ( _adorner != null && _adorner.Parent == null )
					_adornerLayer.Add( _adorner );

				_cursorControl.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );
			}
		} 

		#endregion //ShowTemplate

		#endregion //Public Methods

		#region Private Methods

		#region CacheOriginalCursor

		private void CacheOriginalCursor()
		{
			// This value is cleared when we change our cursor source back to the original element.
			// Only cache it once. Otherwise we will end up caching the values we set.
			if ( _oldLocalValue != UnsetValue )
				return;

			// Keep track of whether we should restore its bound or explicit value later.
			// 
			// When the Cursor property is set through a binding expression, _element.ReadLocalValue would 
			// return the evaluated value of the binding expression, not the expression itself. We need to
			// check for that.
			// 
			// First check if the Cursor property is set through a binding.
			BindingExpression be = _element.GetBindingExpression( FrameworkElement.CursorProperty );
			if ( null != be )
			{
				_oldLocalValue = be;
				return;
			}

			_oldLocalValue	= _element.ReadLocalValue( FrameworkElement.CursorProperty );
		} 

		#endregion //CacheOriginalCursor


		#region HookMouseEvents
		
		private void HookMouseEvents( bool hook )
		{
			if ( hook && _watchElementEvents )
			{
				_element.AddHandler( FrameworkElement.MouseEnterEvent, new MouseEventHandler( this.OnElementMouseEnter ), true );
				_element.AddHandler( FrameworkElement.MouseMoveEvent, new MouseEventHandler( this.OnElementMouseMove ), true );
				_element.AddHandler( FrameworkElement.MouseLeaveEvent, new MouseEventHandler( this.OnElementMouseLeave ), true );
			}
			else
			{
				_element.RemoveHandler( FrameworkElement.MouseEnterEvent, new MouseEventHandler( this.OnElementMouseEnter ) );
				_element.RemoveHandler( FrameworkElement.MouseMoveEvent, new MouseEventHandler( this.OnElementMouseMove ) );
				_element.RemoveHandler( FrameworkElement.MouseLeaveEvent, new MouseEventHandler( this.OnElementMouseLeave ) );
			}
		}

		#endregion //HookMouseEvents


		#region InitializeCursorTemplate

		private void InitializeCursorTemplate()
		{
			if ( _cursorControl == null )
			{
				ContentControl cursorControl = _cursorControl = new ContentControl();

				cursorControl.Margin = new Thickness();
				cursorControl.Padding = new Thickness();
				cursorControl.BorderThickness = new Thickness();

				// We don't even want to hit test this cursor.
				cursorControl.IsHitTestVisible = false;
			}

			// In the XBAP browser, ToolTips cause the app to crash. Our only way of displaying custom content is to use an Adorner.
			bool changedCursor = true;
			if ( BrowserInteropHelper.IsBrowserHosted )
			{
				if ( _adornerLayer == null )
					_adornerLayer = AdornerLayer.GetAdornerLayer( _element );

				if ( _adornerLayer != null )
				{
					if ( _adorner == null )
					{
						this.HookMouseEvents( true );
						_adorner = new CursorAdorner( _element, _cursorControl );
					}
				}

				changedCursor = _adorner != null;
			}
			else
			{
				if ( _toolTip == null )
				{
					this.HookMouseEvents( true );

					ToolTip toolTip = _toolTip = new ToolTip();

					// Prevent a ToolTip template from interfering.
					FrameworkElementFactory factory = new FrameworkElementFactory( typeof( ContentPresenter ) );
					ControlTemplate template = new ControlTemplate( typeof( ToolTip ) ) { VisualTree = factory };
					template.Seal();

					toolTip.Template = template;
					toolTip.Margin = new Thickness();
					toolTip.Padding = new Thickness();

					// The ToolTip should be positioned relative to the its placement target, not the mouse.
					toolTip.Placement = PlacementMode.Relative;
					toolTip.PlacementTarget = _element;

					// Remove the shadow of the popup as well.
					toolTip.HasDropShadow = false;

					toolTip.Content = _cursorControl;
					toolTip.Opened += this.OnToolTipOpened;
				}
			}
			 

			_cursorControl.ContentTemplate = _cursorTemplate;

			// If we failed to initialize the adorner, we keep the element's cursor.
			if ( changedCursor )
				_element.Cursor = Cursors.None;
		}

		#endregion //InitializeCursorTemplate

		#region InitializeOffset

		private void InitializeOffset( MouseEventArgs e )
		{
			Point location = e.GetPosition( _element );

			double horizontalOffset	= _horizontalOffset ?? ( _cursorControl == null ? 0.0d : _cursorControl.DesiredSize.Width / 2.0d );
			double verticalOffset	= _verticalOffset	?? ( _cursorControl == null ? 0.0d : _cursorControl.DesiredSize.Height / 2.0d );

			location.X -= horizontalOffset;
			location.Y -= verticalOffset;

			// Floor the coordinates in case they have fractions. We don't want the tooltip
			// placed at the fractional position because it could really be a pixel off.
			// 
			location.X = Math.Floor( location.X + .5 );
			location.Y = Math.Floor( location.Y + .5 );

			if ( _toolTip != null )
			{
				_toolTip.HorizontalOffset	= location.X;
				_toolTip.VerticalOffset		= location.Y;
			}

			if ( _adorner != null )
			{
				_adorner.OffsetX = location.X;
				_adorner.OffsetY = location.Y;
			}
		} 

		#endregion //InitializeOffset


		#region OnElementLoaded

		private void OnElementLoaded( object sender, RoutedEventArgs e )
		{
			_element.Loaded -= this.OnElementLoaded;
			this.VerifyCursorSource();
		} 
		#endregion //OnElementLoaded

		#region OnElementMouseEnter

		private void OnElementMouseEnter( object sender, MouseEventArgs e )
		{
			this.InitializeOffset( e );
			this.ShowTemplate();
		}
		#endregion //OnElementMouseEnter

		#region OnElementMouseLeave

		private void OnElementMouseLeave( object sender, MouseEventArgs e )
		{
			this.HideTemplate();
		}
		#endregion //OnElementMouseLeave

		#region OnElementMouseMove

		private void OnElementMouseMove( object sender, MouseEventArgs e )
		{
			if ( this.NeedsToShowCustomTemplate )
				this.ShowTemplate();

			this.InitializeOffset( e );
		}

		#endregion //OnElementMouseMove


		#region OnToolTipOpened

		private void OnToolTipOpened( object sender, RoutedEventArgs e )
		{
			ToolTip toolTip = sender as ToolTip;
			toolTip.StaysOpen = true;
		} 
		#endregion //OnToolTipOpened


		#region Output

		[Conditional( "DEBUG_TEMPLATE" )]
		private void Output( string message, params object[] args )
		{
		} 
		#endregion //Output



		#region RemoveCursorTemplate

		private void RemoveCursorTemplate()
		{
			this.HookMouseEvents( false );
			this.HideTemplate();

			if ( _cursorControl != null )
				_cursorControl = null;

			if ( _toolTip != null )
			{
				_toolTip.Opened -= this.OnToolTipOpened;
				_toolTip = null;
			}

			if ( _adornerLayer != null )
			{
				_adornerLayer.Remove( _adorner );
				_adorner		= null;
				_adornerLayer	= null;
			}
		}

		#endregion //RemoveCursorTemplate

		#region RestoreOriginalCursor

		private void RestoreOriginalCursor()
		{
			// We can only do this once.
			if ( _oldLocalValue == UnsetValue )
				return;

			object oldValue = _oldLocalValue;
			_oldLocalValue = UnsetValue;

			if ( oldValue == DependencyProperty.UnsetValue )
			{
				_element.ClearValue( FrameworkElement.CursorProperty );
				return;
			}

			if ( oldValue is BindingExpressionBase )
			{
				BindingExpressionBase origBindingExpr = oldValue as BindingExpressionBase;
				_element.SetBinding( FrameworkElement.CursorProperty, origBindingExpr.ParentBindingBase );
				return;
			}

			_element.Cursor = oldValue as Cursor;
		}

		#endregion //RestoreOriginalCursor


		#region SetCurrentSource

		private void SetCurrentSource( CursorSource source )
		{
			_currentSource = source;

			switch ( source )
			{
				case CursorSource.OriginalElement:
				{
					this.RemoveCursorTemplate();
					this.RestoreOriginalCursor();

					break;
				}

				case CursorSource.CustomCursorFile:
				{
					this.CacheOriginalCursor();
					this.RemoveCursorTemplate();

					_element.Cursor = _customCursor;
					break;
				}

				case CursorSource.CustomCursorTemplate:
				{
					this.CacheOriginalCursor();
					this.InitializeCursorTemplate();

					break;
				}

				case CursorSource.Fallback:
				{
					this.CacheOriginalCursor();
					this.RemoveCursorTemplate();

					_element.Cursor = _fallbackCursor;
					break;
				}
			}
		}

		#endregion //SetCurrentSource

		#region VerifyCursorSource

		private void VerifyCursorSource()
		{
			CursorSource source;

			// If the element isn't loaded, use its original cursor until it is.
			if ( !_element.IsLoaded )
			{
				_element.Loaded -= this.OnElementLoaded;
				_element.Loaded += this.OnElementLoaded;

				source = CursorSource.OriginalElement;
			}

			// An external cursor always wins.
			else if ( _customCursor != null )
				source = CursorSource.CustomCursorFile;

			// Next try a custom template.
			else if ( _cursorTemplate != null )
				source = CursorSource.CustomCursorTemplate;

			// If the custom cursor wasn't found, but the fallback was, use that.
			else if ( _fallbackCursor != null )
				source = CursorSource.Fallback;

			// If nothing else was found, use the element's original cursor.
			else
				source = CursorSource.OriginalElement;

			this.SetCurrentSource( source );
		} 

		#endregion //VerifyCursorSource

		#endregion //Private Methods

		#endregion //Methods

		#region UnsetValue

		private static readonly object UnsetValue = new object();
		#endregion //UnsetValue

		#region CursorSource enum

		private enum CursorSource
		{
			OriginalElement,
			Fallback,
			CustomCursorTemplate,
			CustomCursorFile
		}

		#endregion //CursorSource enum

		#region CursorAdorner class

		// In the XBAP browser, ToolTips cause the app to crash. Our only way of displaying custom content is to use an Adorner.
		private class CursorAdorner : Adorner
		{
			#region Constructor

			public CursorAdorner( FrameworkElement adornedElement, ContentControl cursorControl )
				: base( adornedElement )
			{
				Decorator decorator = new Decorator { Child = cursorControl };
				decorator.HorizontalAlignment = HorizontalAlignment.Left;
				decorator.VerticalAlignment = VerticalAlignment.Top;

				_element = decorator;

				_transform = new TranslateTransform();
				_element.RenderTransform = _transform;

				this.AddVisualChild( _element );
			} 

			#endregion //Constructor


			#region Member Variables

			private UIElement _element;
			private TranslateTransform _transform;

			#endregion //Member Variables


			#region Properties

			#region OffsetX

			public double OffsetX
			{
				get { return _transform.X; }
				set { _transform.X = value; }
			}

			#endregion //OffsetX

			#region OffsetY

			public double OffsetY
			{
				get { return _transform.Y; }
				set { _transform.Y = value; }
			}

			#endregion //OffsetY

			#region VisualChildrenCount

			protected override int VisualChildrenCount
			{
				get { return 1; }
			}

			#endregion //VisualChildrenCount

			#endregion //Properties


			#region Methods

			#region ArrangeOverride

			protected override Size ArrangeOverride( Size finalSize )
			{
				_element.Arrange( new Rect( finalSize ) );
				return finalSize;
			} 

			#endregion //ArrangeOverride

			#region GetVisualChild

			protected override Visual GetVisualChild( int index )
			{
				if ( index == 0 )
					return _element;

				return base.GetVisualChild( index );
			} 

			#endregion //GetVisualChild

			#region MeasureOverride

			protected override Size MeasureOverride( Size constraint )
			{
				_element.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );
				return _element.DesiredSize;
			} 

			#endregion //MeasureOverride

			#endregion //Methods
		} 

		#endregion //CursorAdorner class
	}

	#endregion //CustomCursorHelper
}
