/*
 * Provides the shared spin machinery for a templated editor. Spin requests from the template's
 * repeat buttons (through two commands), from unmodified Up and Down keys and from the mouse wheel
 * all funnel into SpinImpl, which calls the derived class's SpinOverride with a spinning flag set.
 * The template's text box is mirrored into the Text property in both directions, and each Text
 * change reaches OnTextChanged and then the automation peer. Derived classes set CanSpinUp and
 * CanSpinDown, and each change makes the matching command raise CanExecuteChanged. The commands
 * are created in EndInit and recreated on every template application, so the buttons only work
 * after initialization or templating.
 */
using System;
using Infragistics.AutomationPeers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Defines a base class that represents a numeric input control that enables 
	/// a user to select a value from a range of values by clicking spinner buttons 
	/// or pressing up or down arrows on the keyboard.
	/// </summary>
	[TemplatePart(Name = PartTextBox, Type = typeof(TextBox))]
	public abstract class SpinEditorBase : Control
	{
		#region Member Variables

		/// <summary>
		/// Name of the template part looked up in OnApplyTemplate. A template without a TextBox of
		/// this name leaves Text kept only in the field, and focus then stays on the control
		/// itself.
		/// </summary>
		internal const string PartTextBox = "TextBox";

		/// <summary>
		/// True between BeginInit and EndInit. Exposed as IsInitializing so derived classes can
		/// skip work while XAML properties are still arriving.
		/// </summary>
		private bool _isInitializing;
		/// <summary>
		/// Backing store of Text. The text box shows this string, which is pushed into it in
		/// OnApplyTemplate and by the Text setter.
		/// </summary>
		private string _text;
		private TextBox _textBox;
		/// <summary>
		/// Written only through the IsTextBoxFocused setter, so OnIsTextBoxFocused fires only on
		/// real transitions.
		/// </summary>
		private bool _isTextBoxFocused;
		/// <summary>
		/// True only while SpinOverride runs inside SpinImpl. The Text setter reads it to select
		/// the new text after a spin.
		/// </summary>
		private bool _isSpinning;

		#endregion //Member Variables

		#region CanSpinUp

		/// <summary>
		/// Settable only by this class and derived classes. Its change callback is the only place
		/// the spin-up command raises CanExecuteChanged.
		/// </summary>
		private static readonly DependencyPropertyKey CanSpinUpPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("CanSpinUp",
			typeof(bool), typeof(SpinEditorBase), false, new PropertyChangedCallback(OnCanSpinUpChanged));

		/// <summary>
		/// Identifies the <see cref="CanSpinUp"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CanSpinUpProperty = CanSpinUpPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets and sets value indicating whether this <see cref="SpinEditorBase"/> can spin up.
        /// </summary>
        /// <returns>
        /// True if this instance can spin up; otherwise false.
        /// </returns>
        /// <seealso cref="CanSpinUpProperty"/>
		public bool CanSpinUp
		{
			get
			{
				return (bool)this.GetValue(CanSpinUpProperty);
			}

			protected set
			{
				this.SetValue(CanSpinUpPropertyKey, value);
			}
		}

		/// <summary>
		/// Makes the bound up button re-query CanExecute. Before EndInit or OnApplyTemplate has
		/// created the command, the cast yields null and nothing is raised.
		/// </summary>
		private static void OnCanSpinUpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (SpinEditorBase)d;
			var command = control.SpinUpCommand as SpinCommand;

			if (command != null)
				command.RaiseCanExecute();
		}
		#endregion //CanSpinUp

		#region CanSpinDown

		private static readonly DependencyPropertyKey CanSpinDownPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("CanSpinDown",
			typeof(bool), typeof(SpinEditorBase), false, new PropertyChangedCallback(OnCanSpinDownChanged));

		/// <summary>
		/// Identifies the <see cref="CanSpinDown"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CanSpinDownProperty = CanSpinDownPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets and sets value indicating whether this <see cref="SpinEditorBase"/> can spin down.
        /// </summary>
        /// <returns>
        /// True if this instance can spin down; otherwise false.
        /// </returns>
        /// <seealso cref="CanSpinDownProperty"/>
		public bool CanSpinDown
		{
			get
			{
				return (bool)this.GetValue(CanSpinDownProperty);
			}

			protected set
			{
				this.SetValue(CanSpinDownPropertyKey, value);
			}
		}

		/// <summary>
		/// Same as OnCanSpinUpChanged, but for the spin-down command.
		/// </summary>
		private static void OnCanSpinDownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (SpinEditorBase)d;
			var command = control.SpinDownCommand as SpinCommand;

			if (command != null)
				command.RaiseCanExecute();
		}
		#endregion //CanSpinDown

		#region IsMouseWheelSpinningEnabled

		/// <summary>
		/// Identifies the <see cref="IsMouseWheelSpinningEnabled"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsMouseWheelSpinningEnabledProperty = DependencyPropertyUtilities.Register("IsMouseWheelSpinningEnabled",
			typeof(bool), typeof(SpinEditorBase), DependencyPropertyUtilities.CreateMetadata(true));

        /// <summary>
        /// Gets or sets whether mouse wheel spinning is enabled.
        /// </summary>
        /// <returns>
        /// True if mouse wheel spinning is enabled; otherwise false.
        /// </returns>
        /// <seealso cref="IsMouseWheelSpinningEnabledProperty"/>
		public bool IsMouseWheelSpinningEnabled
		{
			get
			{
				return (bool)this.GetValue(IsMouseWheelSpinningEnabledProperty);
			}

			set
			{
				this.SetValue(IsMouseWheelSpinningEnabledProperty, value);
			}
		}
		#endregion //IsMouseWheelSpinningEnabled

		#region IsReadOnly

		/// <summary>
		/// Identifies the <see cref="IsReadOnly"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyPropertyUtilities.Register("IsReadOnly",
			typeof(bool), typeof(SpinEditorBase), DependencyPropertyUtilities.CreateMetadata(false, new PropertyChangedCallback(OnIsReadOnlyChanged)));

		/// <summary>
		/// Reports the read-only change to the automation peer. FromElement returns null when no
		/// peer has been created yet, and then nothing is raised.
		/// </summary>
		private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SpinEditorBase editor = d as SpinEditorBase;

            SpinEditorBaseAutomationPeer peer = UIElementAutomationPeer.FromElement(editor) as SpinEditorBaseAutomationPeer;
            if (null != peer)
                peer.RaiseReadOnlyPropertyChangedEvent((bool)e.OldValue, (bool)e.NewValue);
		}

        /// <summary>
        /// Gets or sets a value indicating whether editing is enabled.
        /// </summary>
        /// <returns>
        /// True if the editor is read-only; otherwise false.
        /// </returns>
        /// <seealso cref="IsReadOnlyProperty"/>
		public bool IsReadOnly
		{
			get
			{
				return (bool)this.GetValue(IsReadOnlyProperty);
			}

			set
			{
				this.SetValue(IsReadOnlyProperty, value);
			}
		}
		#endregion //IsReadOnly

		#region SpinButtonVisibility

		/// <summary>
		/// Identifies the <see cref="SpinButtonVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SpinButtonVisibilityProperty = DependencyPropertyUtilities.Register("SpinButtonVisibility",
			typeof(System.Windows.Visibility), typeof(SpinEditorBase), DependencyPropertyUtilities.CreateMetadata(KnownBoxes.VisibilityVisibleBox));

        /// <summary>
        /// Gets or sets the visibility of the spin buttons.
        /// </summary>
        /// <returns>
        /// The visibility of the spin buttons.
        /// </returns>
        /// <seealso cref="SpinButtonVisibilityProperty"/>
		public System.Windows.Visibility SpinButtonVisibility
		{
			get
			{
				return (System.Windows.Visibility)this.GetValue(SpinButtonVisibilityProperty);
			}

			set
			{
				this.SetValue(SpinButtonVisibilityProperty, value);
			}
		}
		#endregion //SpinButtonVisibility

		#region SpinUpCommand

		/// <summary>
		/// The private key means only this class assigns the command, in EndInit and
		/// OnApplyTemplate. The template's up repeat button binds to it.
		/// </summary>
		private static readonly DependencyPropertyKey SpinUpCommandPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("SpinUpCommand",
			typeof(ICommand), typeof(SpinEditorBase), null, null);

		/// <summary>
		/// Identifies the <see cref="SpinUpCommand"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SpinUpCommandProperty = SpinUpCommandPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets the command to spin up.
        /// </summary>
        /// <returns>
        /// The command to spin up.
        /// </returns>
        /// <seealso cref="SpinUpCommandProperty"/>
		public ICommand SpinUpCommand
		{
			get
			{
				return (ICommand)this.GetValue(SpinUpCommandProperty);
			}

			private set
			{
				this.SetValue(SpinUpCommandPropertyKey, value);
			}
		}
		#endregion //SpinUpCommand

		#region SpinDownCommand

		private static readonly DependencyPropertyKey SpinDownCommandPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("SpinDownCommand",
			typeof(ICommand), typeof(SpinEditorBase), null, null);

		/// <summary>
		/// Identifies the <see cref="SpinDownCommand"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SpinDownCommandProperty = SpinDownCommandPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets the command to spin down.
        /// </summary>
        /// <returns>
        /// The command to spin down.
        /// </returns>
        /// <seealso cref="SpinDownCommandProperty"/>
		public ICommand SpinDownCommand
		{
			get
			{
				return (ICommand)this.GetValue(SpinDownCommandProperty);
			}

			private set
			{
				this.SetValue(SpinDownCommandPropertyKey, value);
			}
		}
		#endregion //SpinDownCommand

		#region Extended

		/// <summary>
		/// Invoked when the value of the <see cref="Text"/> property has changed.
		/// </summary>
		/// <param name="oldValue">
		/// The previous value of the <see cref="Text"/> property.
		/// </param>
		/// <param name="newValue">
		/// The new value of the <see cref="Text"/> property.
		/// </param>
		protected abstract void OnTextChanged(string oldValue, string newValue);

		/// <summary>
		/// Spins the input and displays the result.
		/// </summary>
		/// <param name="up">
		/// True to spin up; otherwise false.
		/// </param> 
		protected abstract void SpinOverride(bool up);

		/// <summary>
		/// Command object bound by the repeat buttons. Execute goes through SpinImpl with
		/// honorReadOnly true, so a read-only editor ignores the buttons. After Dispose, CanExecute
		/// returns false and Execute does nothing, so a stale command left bound somewhere stays
		/// inert.
		/// </summary>
		private class SpinCommand : ICommand, IDisposable
		{
			private bool _spinUp;
			private SpinEditorBase _control;
			private EventHandler _handler;

			internal SpinCommand(SpinEditorBase control, bool spinUp)
			{
				_control = control;
				_spinUp = spinUp;
			}

			/// <summary>
			/// Called from the CanSpinUp and CanSpinDown change callbacks. It is the only way
			/// CanExecuteChanged is raised, so buttons re-query only on those changes.
			/// </summary>
			internal void RaiseCanExecute()
			{
				if (_handler != null)
					_handler.Invoke(this, EventArgs.Empty);
			}

			/// <summary>
			/// A disposed command always reports false. Otherwise the control's
			/// CanExecuteSpinCommand decides.
			/// </summary>
			bool ICommand.CanExecute(object parameter)
			{
				if (_control == null)
					return false;

				return _control.CanExecuteSpinCommand(_spinUp);
			}

			/// <summary>
			/// Subscribers are combined into the _handler field, which Dispose clears.
			/// </summary>
			event EventHandler ICommand.CanExecuteChanged
			{
				add
				{
					_handler = Delegate.Combine(_handler, value) as EventHandler;
				}

				remove
				{
					_handler = Delegate.Remove(_handler, value) as EventHandler;
				}
			}

			void ICommand.Execute(object parameter)
			{
				if (_control != null)
					_control.SpinImpl(_spinUp, true);
			}

			void IDisposable.Dispose()
			{
				_handler = null;
				_control = null;
			}
		}
		#endregion //Extended

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SpinEditorBase"/> class.
		/// </summary>
		protected SpinEditorBase()
		{
			this.GotFocus += new RoutedEventHandler(OnControlGotFocus);
		}

		/// <summary>
		/// Runs once per type. It points the default style key at SpinEditorBase and installs an
		/// empty, sealed template as the default validation error template, so validation errors
		/// draw no adorner.
		/// </summary>
		static SpinEditorBase()
		{
			// override the DefaultStyleKey
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinEditorBase), new FrameworkPropertyMetadata(typeof(SpinEditorBase)));

			// use an empty error template
			ControlTemplate controlTemplate = new ControlTemplate();
			controlTemplate.Seal();
			System.Windows.Controls.Validation.ErrorTemplateProperty.OverrideMetadata(typeof(SpinEditorBase), new FrameworkPropertyMetadata(controlTemplate));
		}
		#endregion //Constructor

		#region Base class overrides

		#region OnCreateAutomationPeer

		/// <summary>
		/// Returns class-specific <see cref="AutomationPeer"/> subclass to be used in the automation peer infrastructure.
		/// </summary>
		/// <returns>
		/// An automation peer object.
		/// </returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
            return new SpinEditorBaseAutomationPeer(this);
		}

		#endregion //OnCreateAutomationPeer

		#region OnApplyTemplate

		/// <summary>
		/// Applies the template and hooks up the textbox.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// dispose the existing commands
			if (this.SpinUpCommand != null)
				((IDisposable)this.SpinUpCommand).Dispose();

			// The old commands are detached from this control before new ones replace them.
			// Buttons still holding the old commands then stop acting on it.
			if (this.SpinDownCommand != null)
				((IDisposable)this.SpinDownCommand).Dispose();

			// recreate them
			this.SpinUpCommand = new SpinCommand(this, true);
			this.SpinDownCommand = new SpinCommand(this, false);

			// New commands are assigned before the base call, so the template's bindings resolve
			// to live commands.
			base.OnApplyTemplate();

			// unhook 
			if (_textBox != null)
			{
				// Handlers are removed from the previous template's text box so that it no longer
				// writes into Text or drives spins.
				_textBox.TextChanged -= new TextChangedEventHandler(OnTextBoxTextChanged);
				_textBox.GotFocus -= new RoutedEventHandler(OnTextBoxGotFocus);
				_textBox.LostFocus -= new RoutedEventHandler(OnTextBoxLostFocus);
				_textBox.PreviewKeyDown -= new KeyEventHandler(OnTextBoxKeyDown);
			}

			// get the textbox from the template
			_textBox = this.GetTemplateChild(PartTextBox) as TextBox;

			// hook up the textbox
			if (_textBox != null)
			{
				// The current Text is pushed in before TextChanged is hooked, so this first
				// assignment does not come back through OnTextBoxTextChanged.
				_textBox.Text = this.Text;
				_textBox.TextChanged += new TextChangedEventHandler(OnTextBoxTextChanged);
				_textBox.GotFocus += new RoutedEventHandler(OnTextBoxGotFocus);
				_textBox.LostFocus += new RoutedEventHandler(OnTextBoxLostFocus);
				// PreviewKeyDown lets Up and Down be seen before the text box acts on them.
				// Marking them handled there stops the text box from using them.
				_textBox.PreviewKeyDown += new KeyEventHandler(OnTextBoxKeyDown);
			}
		}
		#endregion //OnApplyTemplate

		#region IsTextBoxFocused

		/// <summary>
		/// Gets a value indicating whether the internal text box has focus
		/// </summary>
        /// <value>True if the internal text box has focus, otherwise false.</value>
        /// <seealso cref="OnIsTextBoxFocused"/>
		protected bool IsTextBoxFocused
		{
			get
			{
				return _isTextBoxFocused;
			}

			private set
			{
				// Assigning the current value does nothing. Because the flag is a bool that just
				// changed, the old value passed on is simply !value.
				if (_isTextBoxFocused != value)
				{
					_isTextBoxFocused = value;
					this.OnIsTextBoxFocused(!value, value);
				}
			}
		}
		#endregion //IsTextBoxFocused

		#region OnKeyDown

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.KeyDown"/> event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Up and Down pressed inside the text box were already handled in its PreviewKeyDown.
			// The Handled check in OnKeyDownImpl therefore prevents a second spin.
			this.OnKeyDownImpl(e);
			base.OnKeyDown(e);
		}
		#endregion //OnKeyDown

		#region OnMouseWheel

        /// <summary>
        /// Called before the <see cref="E:System.Windows.Controls.Control.MouseWheel"/> event occurs.
        /// </summary>
        /// <param name="e">Event arguments</param>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			// Any non-zero delta is one step, whatever its size. For example, +120 spins up once
			// and -240 spins down once. Marking the event handled keeps ancestors such as a
			// ScrollViewer from also scrolling.
			if (!e.Handled && this.IsMouseWheelSpinningEnabled && e.Delta != 0)
			{
				this.SpinImpl(e.Delta > 0, true);
				e.Handled = true;
			}

			base.OnMouseWheel(e);
		}
		#endregion //OnMouseWheel

		#endregion //Base class overrides

		#region Methods

		#region Public

		/// <summary>
		/// Begins the initialization.
		/// </summary>
		public override void BeginInit()
		{
			base.BeginInit();
			// Cleared again in EndInit. Derived classes read it through IsInitializing.
			_isInitializing = true;
		}

		/// <summary>
		/// Ends the initialization.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			// The flag is cleared before the commands are created, so overrides running after
			// base.EndInit see initialization as finished.
			_isInitializing = false;

			// Creates the commands only if a template has not already done so. OnApplyTemplate
			// replaces them in any case.
			if (this.SpinUpCommand == null)
			{
				this.SpinUpCommand = new SpinCommand(this, true);
			}

			if (this.SpinDownCommand == null)
			{
				this.SpinDownCommand = new SpinCommand(this, false);
			}
		}

		/// <summary>
		/// Spins the input and displays the result.
		/// </summary>
		/// <param name="up">
		/// True to spin up; otherwise false.
		/// </param>
		public void Spin(bool up)
		{
			// Passes honorReadOnly false, so spins started from code also run when IsReadOnly is
			// true. The commands, arrow keys and mouse wheel pass true.
			this.SpinImpl(up, false);
		}
		#endregion //Public

		#region Private/Internal

		#region CanExecuteSpinCommand

		/// <summary>
		/// The base allows every spin. SpinCommand.CanExecute asks this method, and derived types
		/// in the assembly may narrow it.
		/// </summary>
		internal virtual bool CanExecuteSpinCommand(bool spinUp)
		{
			return true;
		}
		#endregion //CanExecuteSpinCommand

		#region FocusEditor

		/// <summary>
		/// Prefers the template's text box and falls back to the control. It returns whatever Focus
		/// reports.
		/// </summary>
		internal bool FocusEditor()
		{
			if (_textBox != null)
				return _textBox.Focus();

			return this.Focus();
		}
		#endregion //FocusEditor

		#region OnIsTextBoxFocused

		/// <summary>
		/// Invoked when the value of the <see cref="IsTextBoxFocused"/> property has changed.
		/// </summary>
		/// <param name="oldValue">
		/// The previous value of the <see cref="IsTextBoxFocused"/> property.
		/// </param>
		/// <param name="newValue">
		/// The new value of the <see cref="IsTextBoxFocused"/> property.
		/// </param>
		protected virtual void OnIsTextBoxFocused(bool oldValue, bool newValue)
		{
		}
		#endregion //OnIsTextBoxFocused
        
		#region OnControlGotFocus

		private void OnControlGotFocus(object sender, RoutedEventArgs e)
		{
			if (this.IsEnabled)
			{
				// if we have a textbox ensure that we set focus to it
				if (_textBox != null)
				{
					// GotFocus bubbles, so this runs both when the control itself gets keyboard
					// focus and when its text box does. Only the first case moves focus into the
					// box. In the second case, which this handler then sees again, the whole text
					// is selected.
					if (this == PresentationUtilities.GetElementWithKeyboardFocus())
					{
						_textBox.Focus();
					}
					else if (e.OriginalSource == _textBox)
					{
						_textBox.SelectAll();
					}
				}
			}
		}
		#endregion //OnControlGotFocus

		#region OnKeyDownImpl

		/// <summary>
		/// Only Up and Down are acted on, and only when HasNoOtherModifiers accepts the current
		/// modifiers. All other keys pass through unhandled.
		/// </summary>
		private void OnKeyDownImpl(KeyEventArgs e)
		{
			if (!e.Handled)
			{
				Key key = PresentationUtilities.GetKey(e);

				switch (key)
				{
					case Key.Up:
						// When we press alt+up or alt+right, port behavior causes the date picker to toggle its dropdown.
						if (PresentationUtilities.HasNoOtherModifiers(ModifierKeys.None))
						{
							e.Handled = true;
							this.SpinImpl(true, true);
						}
						break;

					case Key.Right:
						break;

					case Key.Down:
						if (PresentationUtilities.HasNoOtherModifiers(ModifierKeys.None))
						{
							e.Handled = true;
							this.SpinImpl(false, true);
						}
						break;
				}
			}
		}
		#endregion //OnKeyDownImpl

		#region OnTextBoxGotFocus

		private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
		{
			// Setting the flag is what triggers OnIsTextBoxFocused.
			this.IsTextBoxFocused = true;
		}
		#endregion //OnTextBoxGotFocus

		#region OnTextBoxKeyDown

		private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			this.OnKeyDownImpl(e);
		}
		#endregion //OnTextBoxKeyDown

		#region OnTextBoxLostFocus

		private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			// Losing focus is what lets a derived editor commit typed text through
			// OnIsTextBoxFocused.
			this.IsTextBoxFocused = false;
		}
		#endregion //OnTextBoxLostFocus

		#region OnTextBoxTextChanged

		private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			// Every edit in the box becomes Text and reaches OnTextChanged. The setter writes the
			// same string back into the box, and any resulting echo arrives here with an equal
			// value and stops at the setter's equality check.
			this.Text = ((TextBox)sender).Text;
		}
		#endregion //OnTextBoxTextChanged

		#region SpinImpl

		/// <summary>
		/// honorReadOnly is true for the commands, the arrow keys and the mouse wheel and false for the public Spin.
		/// </summary>
		private void SpinImpl(bool up, bool honorReadOnly)
		{
			if (honorReadOnly && this.IsReadOnly)
				return;
				
			// The previous flag is saved and restored rather than reset to false. A nested spin
			// therefore leaves it true until the outermost spin ends, and finally restores it even
			// if SpinOverride throws.
			bool isSpinning = _isSpinning;
			try
			{
				_isSpinning = true;
				this.SpinOverride(up);
			}
			finally
			{
				_isSpinning = isSpinning;
			}
		}
		#endregion //SpinImpl

		#endregion //Private/Internal

		#endregion //Methods

		#region Properties

        #region Text

        /// <summary>
        /// Text shared between the text box and derived classes. The order of steps is: store the
        /// field, update the box, call OnTextChanged, then notify the automation peer.
        /// </summary>
        internal protected string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // String inequality is ordinal, so null and an empty string count as different
                // values and both trigger the change path.
                if (value != _text)
                {
                    string oldValue = _text;
                    _text = value;

                    if (_textBox != null)
                    {
                        // The box is updated before OnTextChanged, so a derived class reading
                        // TextBox.Text there already sees the new value.
                        _textBox.Text = value;

                        // if we're spinning select all of the text if we have a text box
                        if (_isSpinning)
                            _textBox.SelectAll();
                    }

                    // invoke the callback
                    OnTextChanged(oldValue, value);

                    // The peer is notified last, after the derived class has reacted to the new
                    // text.
                    SpinEditorBaseAutomationPeer peer = UIElementAutomationPeer.FromElement(this) as SpinEditorBaseAutomationPeer;
                    if (null != peer)
                        peer.RaiseValuePropertyChangedEvent(oldValue, value);
                }
            }
        }
        #endregion //Text

        #region TextBox

        /// <summary>
        /// Gets the underlying text box.
        /// </summary>
        protected TextBox TextBox
        {
            get
            {
                return _textBox;
            }
        }
		#endregion //TextBox

        #region IsInitializing
        /// <summary>
        /// Gets a value indicating whether this instance is in progress of 
        /// setting via <see cref="BeginInit"/> and <see cref="EndInit"/>.
        /// </summary>
        protected bool IsInitializing
        {
            get
            {
                return _isInitializing;
            }
        }
        #endregion //IsInitializing

		#endregion //Properties
	}
}
