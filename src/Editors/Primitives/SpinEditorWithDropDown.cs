using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Infragistics.AutomationPeers;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Primitives;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Windows.Themes;


namespace Infragistics.Controls.Editors.Primitives
{
	#region SpinEditorWithDropDown<T>
	/// <summary>
	/// An editor with a drop down that contains a spinner.
	/// </summary>
	/// <typeparam name="T">The type of value represented by the editor.</typeparam>
	[TemplatePart(Name = PopupPart, Type = typeof(Popup))]
	[TemplatePart(Name = DropDownButtonPart, Type = typeof(ToggleButton))]
	public abstract class SpinEditorWithDropDown<T>
		: SpinEditor<T>
	{
		#region Member Variables

		private bool _isClosePending;
		private bool _isInitialized;
		private ControlDropDownManager _dropDownManager;
		private Popup _popup;
		private const string PopupPart = "Popup";
		private ToggleButton _dropDownButton;
		private const string DropDownButtonPart = "DropDownButton";

		#endregion // Member Variables

		#region CONSTRUCTORS

		/// <summary>
		/// Initializes a new instance of the <see cref="SpinEditorWithDropDown&lt;T&gt;"/> class.
		/// </summary>
		protected SpinEditorWithDropDown()
			: base()
		{
		}

		#endregion // CONSTRUCTORS

		#region BASE CLASS OVERRIDES

		#region OnCreateAutomationPeer
		/// <summary>
		/// Creates the AutomationPeer implementation for this control.
		/// </summary>
		/// <returns>The AutomationPeer implementation for this control.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new SpinEditorWithDropDownAutomationPeer<T>(this);
		} 
		#endregion //OnCreateAutomationPeer

		#region OnApplyTemplate

		/// <summary>
		/// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (null != _dropDownManager)
			{
				_dropDownManager.Dispose();
				_dropDownManager = null;
			}

			_popup = this.GetTemplateChild(PopupPart) as Popup;
			_dropDownButton = this.GetTemplateChild(DropDownButtonPart) as ToggleButton;

			if (_dropDownButton != null)
				ControlDropDownManager.InitializeIfNotDefault(_dropDownButton, FrameworkElement.WidthProperty, SystemParameters.VerticalScrollBarWidth);

			SystemDropShadowChrome dropShadowChrome = null;

			if (_popup != null)
			{
				_popup.SetBinding(Popup.IsOpenProperty, Infragistics.Windows.Utilities.CreateBindingObject(IsDropDownOpenProperty, BindingMode.TwoWay, this));

				dropShadowChrome = new SystemDropShadowChrome();

				if (_popup.HasDropShadow)
				{
					dropShadowChrome.Margin = new Thickness(0, 0, 5, 5);
					dropShadowChrome.Color = Color.FromArgb(113, 0, 0, 0);
				}
				else
					dropShadowChrome.Color = Colors.Transparent;
			}

			if ( null != _popup )
				_dropDownManager = new ControlDropDownManager( this, _popup, this._dropDownButton, this.OnPopopOpenedImpl, this.OnPopupClosedImpl, dropShadowChrome );
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"></see> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"></see> is set to true internally. The default implementation applies styles and calls <see cref="M:System.Windows.FrameworkElement.OnApplyTemplate"></see>.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.RoutedEventArgs"></see> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			if (_isInitialized)
				return;

			_isInitialized = true;
		}

		/// <summary>
		/// Called when the <see cref="E:KeyDown"/> event occurs.
		/// </summary>
		/// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			this.OnKeyDownImpl(e);

			// call the base implementation after the drop down has had a chance 
			// since things like spin may have special handling for such keys
			// e.g. arrow keys are used to open the drop-down (see OnKeyDownImpl)
			base.OnKeyDown(e);
		}

		#endregion // OnApplyTemplate

		#endregion // BASE CLASS OVERRIDES

		#region STATICS

		#region IsDropDownOpenProperty

		/// <summary>
		/// Identifies the <see cref="IsDropDownOpen"/> dependency property
		/// </summary>
		public static readonly DependencyProperty IsDropDownOpenProperty = DependencyPropertyUtilities.Register("IsDropDownOpen",
			typeof(bool), typeof(SpinEditorWithDropDown<T>), 
			new FrameworkPropertyMetadata(
				KnownBoxes.FalseBox, 
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
			new PropertyChangedCallback(OnIsDropDownOpenChanged), new CoerceValueCallback(OnCoerceIsDropDownOpen)));

		#endregion //IsDropDownOpenProperty

		#endregion // STATICS

		#region METHODS
		private void RaiseDropDownClosedIfPending()
		{
			if (_isClosePending)
			{
				_isClosePending = false;
				this.OnDropDownClosed();
			}
		}

		internal void ToggleDropDown()
		{
			this.IsDropDownOpen = !this.IsDropDownOpen;
		}

		private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            SpinEditorWithDropDown<T> control = (SpinEditorWithDropDown<T>)d;
			bool isOpen = (bool)e.NewValue;

			control.RaisePeerExpandCollapseChange();

			if (isOpen)
			{
				control.RaiseDropDownClosedIfPending();
				control.OnDropDownOpened();
			}
			else
			{
				//Restore focus to editor when drop down is closed
				if (PresentationUtilities.HasFocus(control) ||
					(null != control._popup && PresentationUtilities.HasFocus(control._popup.Child)))
					control.FocusEditor();

				control._isClosePending = true;

				if (null == control._popup)
					control.RaiseDropDownClosedIfPending();
			}
		}

		private static object OnCoerceIsDropDownOpen(DependencyObject dependencyObject, object valueAsObject)
		{
			bool value = (bool)valueAsObject;

			SpinEditorWithDropDown<T> control = (SpinEditorWithDropDown<T>)dependencyObject;

			if (value)
			{
				if (!control.IsLoaded)
				{
					control.RegisterToOpenOnLoad();
					return KnownBoxes.FalseBox;
				}
				else
				{
					if (control.IsReadOnly)
						return false;
				}
			}

			return value;
		}

		private void RegisterToOpenOnLoad()
		{
			RoutedEventHandler openOnLoad = new RoutedEventHandler(OpenOnLoad);
			this.Loaded -= openOnLoad;
			this.Loaded += openOnLoad;
		}

		private void OpenOnLoad(object sender, RoutedEventArgs e)
		{
			this.Loaded -= new RoutedEventHandler(OpenOnLoad);

			// This is to give the drop down content a chance to react to OnLoad before showing the popup
			// (needed for combo list initialization)
			this.Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() =>
			{
				this.VerifyIsDropDownOpen();
			}));
		}

		private void VerifyIsDropDownOpen()
		{
			this.CoerceValue(IsDropDownOpenProperty);
		}

		#endregion // METHODS

		#region PROPERTIES

		#region Public Properties

		#region IsDropDownOpen

		/// <summary>
		/// Gets or sets whether the drop down is currently open.
		/// </summary>
		[Browsable(false)]
		[Bindable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDropDownOpen
		{
			get
			{
				return (bool)this.GetValue(IsDropDownOpenProperty);
			}
			set
			{
				this.SetValue(IsDropDownOpenProperty, value);
			}
		}

		#endregion // IsDropDownOpen

		#endregion // Public Properties

		#endregion // PROPERTIES

		#region EVENTS

		/// <summary>
		/// Occurs after the drop down has been closed. 
		/// </summary>
		protected virtual void OnDropDownClosed()
		{
		}

		/// <summary>
		/// Called when the drop down is opened.
		/// </summary>
		protected virtual void OnDropDownOpened()
		{
		}

		/// <summary>
		/// Called when the popup member is opened.
		/// </summary>
		protected virtual void OnPopupOpened()
		{
		}

		#endregion // EVENTS

		#region Private Methods

		// TFS32029 - Added OnKeyDownImpl
		private void OnKeyDownImpl(KeyEventArgs e)
		{
			Key key = PresentationUtilities.GetKey(e);

			switch (key)
			{
				case Key.Enter:
				case Key.Escape:
					{
						if (this.IsDropDownOpen)
						{
							this.ToggleDropDown();
							e.Handled = true;
						}

						break;
					}
				case Key.F4:
					{
						if (PresentationUtilities.HasNoOtherModifiers(ModifierKeys.None))
						{
							this.ToggleDropDown();
							e.Handled = true;
						}

						break;
					}
				case Key.Up:
				case Key.Down:
					{
						if (PresentationUtilities.HasNoOtherModifiers(ModifierKeys.Alt))
						{
							this.ToggleDropDown();
							e.Handled = true;
						}

						break;
					}
				case Key.Right:
				default:
					{
						break;
					}
			}
		}

		private void OnPopopOpenedImpl()
		{
			this.OnPopupOpened();
		}

		private void OnPopupClosedImpl()
		{
			this.RaiseDropDownClosedIfPending();
		}

		#endregion //Private Methods 

		#region Private/Internal Methods


		private void RaisePeerExpandCollapseChange()
		{
			SpinEditorWithDropDownAutomationPeer<T> peer = UIElementAutomationPeer.FromElement(this) as SpinEditorWithDropDownAutomationPeer<T>;
			if (peer != null)
				peer.RaiseExpandCollapseChanged();
		}

		#endregion //Private/Internal Methods 
	}
	#endregion // SpinEditorWithDropDown<T>
}
