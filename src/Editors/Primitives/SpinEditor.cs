/*
 * Implements the value logic of a spin editor over T. Value is clamped to Minimum and Maximum,
 * text is converted both ways by the abstract ConvertFromText and ConvertToText, and one step is
 * computed by the abstract SpinValue. Each change to Value first clamps, then rewrites Text,
 * recomputes CanSpinUp and CanSpinDown, and notifies through OnValueChanged and
 * ValueChangedInternal. Typed text becomes a Value only when the text box is not focused or when a
 * spin or commit forces it, and text that fails to convert is replaced by the current value's
 * text. IsNullValue and NullSpinBehavior decide what a spin does from a null or out-of-range
 * value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Represents a control that combines a text input control with increment 
	/// and decrement buttons that modify the value of the control.
	/// </summary>
	/// <typeparam name="T">
	/// Specifies the type of editor value.
	/// </typeparam>
	public abstract class SpinEditor<T> : SpinEditorBase
	{
		#region Member Variables

		/// <summary>
		/// True while UpdateTextFromValue writes Text, so OnTextChanged ignores text that came from
		/// the value.
		/// </summary>
		private bool _isInitializingText;
		/// <summary>
		/// Set by user edits through OnTextChanged. It is cleared whenever text and value are
		/// brought back in step. SpinOverride, CommitEditValue and GetEditValue read it to know
		/// whether typed text is pending.
		/// </summary>
		private bool _hasTextChanged;

		/// <summary>
		/// Used for the exact-boundary tests in SpinOverride and the min-equals-max test in
		/// VerifyCanSpinProperties. Ordering uses CompareValues instead.
		/// </summary>
		private static readonly IEqualityComparer<T> _equalityComparer = EqualityComparer<T>.Default;

        #endregion //Member Variables

		#region EnsureValueIsWithinMinMax

		/// <summary>
		/// Defaults to true. When false, EnforceMinMaxForValue leaves Value as set, though a normal
		/// spin step is still clamped in SpinOverride.
		/// </summary>
		internal static readonly DependencyProperty EnsureValueIsWithinMinMaxProperty = DependencyPropertyUtilities.Register("EnsureValueIsWithinMinMax",
			typeof(bool), typeof(SpinEditor<T>), DependencyPropertyUtilities.CreateMetadata(KnownBoxes.TrueBox));

		internal bool EnsureValueIsWithinMinMax
		{
			get
			{
				return (bool)this.GetValue(EnsureValueIsWithinMinMaxProperty);
			}

			set
			{
				this.SetValue(EnsureValueIsWithinMinMaxProperty, value);
			}
		}
		#endregion //EnsureValueIsWithinMinMax

		#region Maximum

		/// <summary>
		/// Identifies the <see cref="Maximum"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaximumProperty = DependencyPropertyUtilities.Register("Maximum",
			typeof(T), typeof(SpinEditor<T>), DependencyPropertyUtilities.CreateMetadata(default(T), new PropertyChangedCallback(OnMaximumChanged)));

		/// <summary>
		/// A new bound re-clamps the current value, which may set Value and run its change path.
		/// The spin flags are then recomputed for the new range.
		/// </summary>
		private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (SpinEditor<T>)d;
			control.EnforceMinMaxForValue();
			control.VerifyCanSpinProperties();
		}

        /// <summary>
        /// Gets or sets maximum value.
        /// </summary>
        /// <value>A value specifying the maximum value.</value>
        /// <seealso cref="MaximumProperty"/>
		public T Maximum
		{
			get
			{
				return (T)this.GetValue(MaximumProperty);
			}

			set
			{
				this.SetValue(MaximumProperty, value);
			}
		}
		#endregion //Maximum

		#region Minimum

        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyPropertyUtilities.Register("Minimum",
			typeof(T), typeof(SpinEditor<T>), DependencyPropertyUtilities.CreateMetadata(default(T), new PropertyChangedCallback(OnMinimumChanged)));

		private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (SpinEditor<T>)d;
			control.EnforceMinMaxForValue();
			control.VerifyCanSpinProperties();
		}

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>A value specifying the minimum value.</value>
        /// <seealso cref="MinimumProperty"/>
		public T Minimum
		{
			get
			{
				return (T)this.GetValue(MinimumProperty);
			}

			set
			{
				this.SetValue(MinimumProperty, value);
			}
		} 
		#endregion //Minimum

		#region NullSpinBehavior

		/// <summary>
		/// Identifies the <see cref="NullSpinBehavior"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NullSpinBehaviorProperty = DependencyPropertyUtilities.Register("NullSpinBehavior",
			typeof(SpinEditorNullSpinBehavior), typeof(SpinEditor<T>), 
			DependencyPropertyUtilities.CreateMetadata(SpinEditorNullSpinBehavior.UseMinimumOrMaximum, new PropertyChangedCallback(OnNullSpinBehaviorChanged)));

		private static void OnNullSpinBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (SpinEditor<T>)d;
			control.VerifyCanSpinProperties();
		}

        /// <summary>
        /// Gets or sets the value indicating how the spinner should behave
        /// when the value is set to null.
        /// </summary>
        /// <remarks>
        /// This property can be set to a <see cref="SpinEditorNullSpinBehavior"/> value to specify
        /// how the spinner should behave when the value is set to null.
        /// <para class="body">The <see cref="NullSpinBehavior"/> property is set to <b>SpinEditorNullSpinBehavior.UseMinimumOrMaximum</b> 
        /// initially.</para>
        /// </remarks>
		public SpinEditorNullSpinBehavior NullSpinBehavior
		{
			get
			{
				return (SpinEditorNullSpinBehavior)this.GetValue(NullSpinBehaviorProperty);
			}

			set
			{
				this.SetValue(NullSpinBehaviorProperty, value);
			}
		}
		#endregion //NullSpinBehavior

		#region NullSpinValue

		/// <summary>
		/// Identifies the <see cref="NullSpinValue"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NullSpinValueProperty = DependencyPropertyUtilities.Register("NullSpinValue",
			typeof(T), typeof(SpinEditor<T>), DependencyPropertyUtilities.CreateMetadata(default(T)));

		/// <summary>
		/// Gets or sets the value to set when spinning in direction that was previously disabled.
		/// </summary>
		public T NullSpinValue
		{
			get
			{
				return (T)this.GetValue(NullSpinValueProperty);
			}

			set
			{
				this.SetValue(NullSpinValueProperty, value);
			}
		}
		#endregion //NullSpinValue

		#region NullSpinValueResolved
		/// <summary>
		/// When NullSpinValue counts as null under IsNullValue, GetDefaultNullSpinValue supplies
		/// the value. Its base returns default(T), which for a reference type is null again.
		/// </summary>
		internal T NullSpinValueResolved
		{
			get
			{
				var value = this.NullSpinValue;
				if (this.IsNullValue(value))
				{
					value = this.GetDefaultNullSpinValue();
				}

				return value;
			}
		}
		#endregion //NullSpinValueResolved

		#region SpinWrap

		/// <summary>
		/// Identifies the <see cref="SpinWrap"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SpinWrapProperty = DependencyPropertyUtilities.Register("SpinWrap",
			typeof(bool), typeof(SpinEditor<T>), DependencyPropertyUtilities.CreateMetadata(false, new PropertyChangedCallback(OnSpinWrapChanged)));

		private static void OnSpinWrapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (SpinEditor<T>)d;
			control.VerifyCanSpinProperties();
		}

        /// <summary>
        /// Gets or sets a value indicating whether the value should 
        /// wrap from the maximum to the minimum and vice versa.
        /// </summary>
        /// <returns>
        /// True if the spinner wraps; otherwise false.
        /// </returns>
        /// <seealso cref="SpinWrapProperty"/>
		public bool SpinWrap
		{
			get
			{
				return (bool)this.GetValue(SpinWrapProperty);
			}

			set
			{
				this.SetValue(SpinWrapProperty, value);
			}
		}
		#endregion //SpinWrap

		#region Value

		/// <summary>
		/// Identifies the <see cref="Value"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyPropertyUtilities.Register("Value",
			typeof(T), typeof(SpinEditor<T>), DependencyPropertyUtilities.CreateMetadata(default(T), new PropertyChangedCallback(OnValueChanged)));

		/// <summary>
		/// If clamping changed Value, the nested set fires this callback again, and that inner call
		/// does the notifications. The outer call skips them so listeners see one change. For
		/// example, with Minimum 0 and Maximum 10, setting 15 clamps to 10, and the inner call
		/// reports an old value of 15 and a new value of 10.
		/// </summary>
		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (SpinEditor<T>)d;
			if (!control.EnforceMinMaxForValue())
			{
				control.OnValueChangedInternal((T)e.OldValue, (T)e.NewValue);
			}
		}

		/// <summary>
		/// Text is rewritten first, so handlers of OnValueChanged and ValueChangedInternal see
		/// matching text and up-to-date spin flags.
		/// </summary>
		private void OnValueChangedInternal(T oldValue, T newValue)
		{
			this.UpdateTextFromValue();
			this.VerifyCanSpinProperties();
			this.OnValueChanged(oldValue, newValue);

			var handler = this.ValueChangedInternal;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Gets or sets the value of the operand.
		/// </summary>
		/// <value>A value specifying the value of the operand as the type specified in the class definition.</value>
		/// <seealso cref="ValueProperty"/>
		public T Value
		{
			get
			{
				return (T)this.GetValue(ValueProperty);
			}

			set
			{
				this.SetValue(ValueProperty, value);
			}
		}
		#endregion //Value

		#region ValueChangedInternal

		/// <summary>
		/// A plain delegate field, raised with EventArgs.Empty after OnValueChanged on every
		/// effective change.
		/// </summary>
		internal EventHandler ValueChangedInternal;
		#endregion //ValueChangedInternal

		#region Extended

		/// <summary>
		/// Invoked when the value of the <see cref="Value"/> property has changed.
		/// </summary>
		/// <param name="oldValue">
		/// The previous value of the <see cref="Value"/> property.
		/// </param>
		/// <param name="newValue">
		/// The new value of the <see cref="Value"/> property.
		/// </param>
		protected abstract void OnValueChanged(T oldValue, T newValue);

		/// <summary>
		/// Converts the specified string to a numeric value.
		/// </summary>
		/// <param name="text">
		/// The string to convert to a number.
		/// </param>
		/// <returns>
		/// The return value is the converted number.
		/// </returns>
		protected abstract T ConvertFromText(string text);

        /// <summary>
        /// Converts the specified numeric value to a string.
        /// </summary>
        /// <param name="value">The numeric value to convert to a string.</param>
        /// <returns>A string representation of the specified <paramref name="value"/> parameter.</returns>
        protected abstract string ConvertToText(T value);

        /// <summary>
        /// Returns the specified value after it has been spun up or down.
        /// </summary>
        /// <param name="value">The value to spin.</param>
        /// <param name="up">A boolean flag indicating whether the value should be spun up (true) or down (false).</param>
        /// <returns>The specified value after it has been spun up or down.</returns>
		protected abstract T SpinValue(T value, bool up);

		/// <summary>
		/// Returns true only when it moved the value. A null value is left alone. A value below the
		/// minimum becomes the minimum; otherwise a value above the maximum becomes the maximum. A
		/// null bound is never applied. For example, with min 5 and max 10, a value of 3 becomes 5
		/// and the method returns true.
		/// </summary>
		private bool EnforceMinMax(ref T value)
		{
			if (this.IsNullValue(value))
				return false;

			T min = this.GetMinimum(value);
			T max = this.GetMaximum(value);

			int comparison1 = this.CompareValues(min, value);
			int comparison2 = this.CompareValues(max, value);

			if (comparison1 > 0 && !this.IsNullValue(min))
			{
				value = min;
			}
			else if (comparison2 < 0 && !this.IsNullValue(max))
			{
				value = max;
			}
			else
				return false;

			return true;
		}

		/// <summary>
		/// Returns true only when it wrote a new Value. OnValueChanged uses this to know the nested
		/// change already sent the notifications.
		/// </summary>
		internal virtual bool EnforceMinMaxForValue()
		{
			if (!this.EnsureValueIsWithinMinMax)
				return false;

			T value = this.Value;

			bool result = this.EnforceMinMax(ref value);

			if (result)
				this.Value = value;

			return result;
		}
		#endregion //Extended

		#region Constructor

		/// <summary>
		/// Creates an instance of the <see cref="SpinEditor&lt;T&gt;"/> class.
		/// </summary>
		protected SpinEditor()
		{
			// Fills Text from the default Value before any template exists. OnApplyTemplate later
			// copies it into the text box.
			this.UpdateTextFromValue();
		}
		#endregion //Constructor

		#region Base class overrides

		#region OnIsTextBoxFocused
		/// <summary>
		/// Invoked when the value of the <see cref="SpinEditorBase.IsTextBoxFocused"/> property has changed.
		/// </summary>
		/// <param name="oldValue">
		/// The previous value of the <see cref="SpinEditorBase.IsTextBoxFocused"/> property.
		/// </param>
		/// <param name="newValue">
		/// The new value of the <see cref="SpinEditorBase.IsTextBoxFocused"/> property.
		/// </param>
		protected override void OnIsTextBoxFocused(bool oldValue, bool newValue)
		{
			// Runs on both gain and loss of focus. On gain, UpdateValueFromText returns early
			// because the box is focused, so only leaving the box commits typed text.
			base.OnIsTextBoxFocused(oldValue, newValue);

			// validate the text once the user leaves the box (this will update the value if the text has been updated)
			this.UpdateValueFromText(false);
		}
		#endregion //OnIsTextBoxFocused

		#region OnTextChanged

		/// <summary>
		/// Updates the value from the text.
		/// </summary>
		protected override void OnTextChanged(string oldValue, string newValue)
		{
			// Text written from the value is ignored. A user edit is marked pending; it is
			// committed at once only if the box is not focused, and otherwise waits for focus to
			// leave or for a spin.
			if (!_isInitializingText)
			{
				_hasTextChanged = true;
				this.UpdateValueFromText(false);
			}
		}
		#endregion //OnTextChanged

		#region SpinOverride

		/// <summary>
		/// Spins the input and displays the result.
		/// </summary>
		/// <param name="up">
		/// True to spin up; otherwise false.
		/// </param>
		protected sealed override void SpinOverride(bool up)
		{
			// Pending typed text is committed first so the spin starts from what the user sees. It
			// is forced because the box usually has focus during a spin.
			if (_hasTextChanged)
				this.UpdateValueFromText(true);

			// The flags from VerifyCanSpinProperties gate every spin, including a commit that just
			// changed Value.
			if (up && !this.CanSpinUp || !up && !this.CanSpinDown)
				return;

			T value = this.Value;

			T min = this.GetMinimum(value);

			T max = this.GetMaximum(value);

			// From null, UseMinimumOrMaximum spins up to Minimum and down to Maximum. For example,
			// with a range of 1 to 12, spinning up from null gives 1.
			bool isNullValue = this.IsNullValue(value);
			if (isNullValue)
			{
				var nullSpinBehavior = this.NullSpinBehavior;
				switch (nullSpinBehavior)
				{
					case SpinEditorNullSpinBehavior.DisableSpin:
						return;

					case SpinEditorNullSpinBehavior.UseMinimumOrMaximum:
						value = up ? min : max;
						break;

					case SpinEditorNullSpinBehavior.UseNullSpinValue:
						value = this.NullSpinValueResolved;
						break;

					default:
						Debug.Fail("Unknown null spin behavior: " + nullSpinBehavior);
						break;
				}
			}
			else
			{
				bool spinWrap = this.SpinWrap;

				// At a bound, spinning past it either wraps to the other end or stops. For
				// example, with a range of 1 to 12 and SpinWrap on, spinning up from 12 gives 1.
				if (!up && _equalityComparer.Equals(min, value))
				{
					if (!spinWrap)
						return;

					value = max;
				}
				else if (up && _equalityComparer.Equals(max, value))
				{
					if (!spinWrap)
						return;

					value = min;
				}
				else
				{
					// A value outside the range can remain when EnsureValueIsWithinMinMax is
					// false. Regardless of direction, NullSpinBehavior then picks the nearer
					// bound, NullSpinValueResolved, or no spin.
					if (this.CompareValues(max, value) < 0)
					{
						var nullSpinBehavior = this.NullSpinBehavior;
						switch (nullSpinBehavior)
						{
							case SpinEditorNullSpinBehavior.DisableSpin:
								return;

							case SpinEditorNullSpinBehavior.UseMinimumOrMaximum:
								value = max;
								break;

							case SpinEditorNullSpinBehavior.UseNullSpinValue:
								value = this.NullSpinValueResolved;
								break;

							default:
								Debug.Fail("Unknown null spin behavior: " + nullSpinBehavior);
								break;
						}
					}
					else if (this.CompareValues(min, value) > 0)
					{
						var nullSpinBehavior = this.NullSpinBehavior;
						switch (nullSpinBehavior)
						{
							case SpinEditorNullSpinBehavior.DisableSpin:
								return;

							case SpinEditorNullSpinBehavior.UseMinimumOrMaximum:
								value = min;
								break;

							case SpinEditorNullSpinBehavior.UseNullSpinValue:
								value = this.NullSpinValueResolved;
								break;

							default:
								Debug.Fail("Unknown null spin behavior: " + nullSpinBehavior);
								break;
						}
					}
					else
					{
						// A normal step is clamped afterwards. For example, with a maximum of 12,
						// a value of 11 and a SpinValue step of 5, the result 16 becomes 12.
						value = this.SpinValue(value, up);
						this.EnforceMinMax(ref value);
					}
				}
			}

			// Assigning Value runs the change path, which rewrites Text and recomputes the flags.
			// Because _isSpinning is set, the new text is also selected.
			this.Value = value;
		}
		#endregion //SpinOverride

		#endregion //Base class overrides		

		#region Methods

		#region Public

		#region EndInit

		/// <summary>
		/// Ends the initialization of the editor.
		/// </summary>
		public override void EndInit()
		{
			// base.EndInit clears IsInitializing first, so the call to VerifyCanSpinProperties
			// below is not skipped.
			base.EndInit();

			// make sure the value is within range
			this.EnforceMinMaxForValue();
			this.VerifyCanSpinProperties();
			// Covers the case where clamping left Value unchanged, and also clears any
			// pending-edit flag set while properties were loading.
			this.UpdateTextFromValue();
		}
		#endregion //EndInit

		#endregion //Public

		#region Internal/Private

		/// <summary>
		/// Forces pending typed text into Value even while the box still has focus.
		/// </summary>
		internal void CommitEditValue()
		{
			if (_hasTextChanged)
				this.UpdateValueFromText(true);
		}

		#region GetDefaultNullSpinValue
		internal virtual T GetDefaultNullSpinValue()
		{
			return default(T);
		}
		#endregion //GetDefaultNullSpinValue			

		#region GetEditValue

		/// <summary>
		/// Reports the value that pending text would give, without changing any state. It falls
		/// back to Value when nothing is pending or conversion throws.
		/// </summary>
		internal T GetEditValue()
		{
			try
			{
				if (_hasTextChanged)
					return this.ConvertFromText(this.Text);
			}
			catch
			{
			}

			return this.Value;
		}
		#endregion //GetEditValue

		#region GetMaximum

		/// <summary>
		/// Receives the current value so an override can choose a bound per value. The base ignores
		/// it.
		/// </summary>
		internal virtual T GetMaximum(T value)
		{
			return this.Maximum;
		}
		#endregion //GetMaximum

		#region GetMinimum

		internal virtual T GetMinimum(T value)
		{
			return this.Minimum;
		}

		#endregion //GetMinimum

		#region IsNullValue

		/// <summary>
		/// Only a null reference counts. A Nullable&lt;T&gt; without a value boxes to null and
		/// counts too, while other value types never do.
		/// </summary>
		internal virtual bool IsNullValue(T value)
		{
			return (object)value == null;
		}
		#endregion //IsNullValue

		#region UpdateTextFromValue

		/// <summary>
		/// The saved flag is restored rather than cleared, so nested calls keep ignoring echoes.
		/// The pending flag is cleared even if ConvertToText throws.
		/// </summary>
		internal void UpdateTextFromValue()
		{
			bool isInitializingText = _isInitializingText;
			try
			{
				_isInitializingText = true;

				this.Text = this.ConvertToText(this.Value);
			}
			finally
			{
				_hasTextChanged = false;
				_isInitializingText = isInitializingText;
			}
		}
		#endregion //UpdateTextFromValue	
	
		#region UpdateValueFromText

		/// <summary>
		/// When not forced, it does nothing while the box is focused. Text that fails to convert is
		/// replaced by the current value's text instead of changing Value.
		/// </summary>
		internal void UpdateValueFromText(bool force)
		{
			if (!force && this.IsTextBoxFocused)
				return;

			// Cleared before converting, so a failed parse is not retried by the next spin or
			// commit.
			_hasTextChanged = false;

			T value;

			try
			{
				value = this.ConvertFromText(this.Text);
			}
			catch
			{
				this.UpdateTextFromValue();
				return;
			}

			// this is kept outside of the try/catch because setting the value fires
			// event handlers that may change the text and/or value and may throw
			this.Value = value;
		}
		#endregion //UpdateValueFromText

		#region CompareValues
		/// <summary>
		/// Compares 2 values.
		/// </summary>
		/// <param name="value1">The first value to compare.</param>
		/// <param name="value2">The second value to compare.</param>
		/// <returns>A value indicating how value1 compares to value2: 
		/// negative if value1 is less than value2, positive if 
		/// value1 is greater than value2, and 
		/// 0 if value1 and value2 are equal in value.
		/// </returns>
		protected virtual int CompareValues(T value1, T value2)
		{
			// Comparer<T>.Default orders null below any non-null value. It throws
			// ArgumentException when T does not implement IComparable or IComparable<T>.
			return Comparer<T>.Default.Compare(value1, value2);
		}
		#endregion
		#region VerifyCanSpinProperties

		/// <summary>
		/// Computes CanSpinUp and CanSpinDown from the bounds, the null state, SpinWrap and
		/// NullSpinBehavior. It is skipped while initializing, and EndInit calls it afterwards.
		/// </summary>
		private void VerifyCanSpinProperties()
		{
			if (this.IsInitializing)
				return;

			var value = this.Value;

            var min = this.GetMinimum(value);
			var max = this.GetMaximum(value);

			bool canSpinDown;
			bool canSpinUp;

			// Equal bounds disable both directions even with SpinWrap on or a null value. For
			// example, a range of 5 to 5 cannot spin at all.
			if (_equalityComparer.Equals(min, max))
			{
				canSpinDown = canSpinUp = false;
			}
			else if (this.IsNullValue(value))
			{
				// if we are set to null then check the spin behavior.  If it's
				// not disabled then we can spin down and up.
				canSpinDown = canSpinUp = this.NullSpinBehavior != SpinEditorNullSpinBehavior.DisableSpin;
			}
			else if (this.SpinWrap)
			{
				canSpinDown = canSpinUp = true;
			}
			else
			{
				canSpinUp = this.CompareValues(max, value) > 0;
				canSpinDown = this.CompareValues(min, value) < 0;

				if (this.CompareValues(max, value) < 0 || this.CompareValues(min, value) > 0)
				switch (this.NullSpinBehavior)
				{
					case SpinEditorNullSpinBehavior.DisableSpin:
						break;

					case SpinEditorNullSpinBehavior.UseMinimumOrMaximum:
						canSpinDown = canSpinUp = true;
						break;

					case SpinEditorNullSpinBehavior.UseNullSpinValue:
						canSpinDown = canSpinUp = true;
						break;

					default:
						Debug.Fail("Unknown NullSpinBehavior: " + this.NullSpinBehavior);
						break;
				}
			}

			// Each setter raises its command's CanExecuteChanged through the base class callback,
			// but only when the flag actually changes.
			this.CanSpinDown = canSpinDown;
			this.CanSpinUp = canSpinUp;
		}
		#endregion //VerifyCanSpinProperties

		#endregion //Internal/Private

		#endregion //Methods
	}
}
