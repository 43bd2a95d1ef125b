/*
 * Exposes spin editors to UI Automation as Edit controls that support the Value pattern, reading
 * and writing the editor's Text. The drop-down variant adds the ExpandCollapse pattern, driven by
 * IsDropDownOpen. The base peer has internal methods the editor can call to raise Value and
 * IsReadOnly change events. The drop-down peer remembers the last expand state it returned to a
 * client. When asked to raise a change, it does so only if a client has read the state before and
 * the current state differs.
 */
using System;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Editors;

namespace Infragistics.AutomationPeers
{
	#region SpinEditorBaseAutomationPeer

	/// <summary>
	/// Exposes <see cref="SpinEditorBase"/> and deriving types to UI automation.
	/// </summary>
	public class SpinEditorBaseAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of <see cref="SpinEditorBaseAutomationPeer"/>.
		/// </summary>
		/// <param name="owner">The <see cref="SpinEditorBase"/> to expose.</param>
		public SpinEditorBaseAutomationPeer(SpinEditorBase owner)
			: base(owner)
		{
		}

		#endregion // Constructor

		#region Base class overrides

		#region GetAutomationControlTypeCore

		/// <summary>
		/// Returns the control type for this peer.
		/// </summary>
		/// <returns>Edit</returns>
		/// <seealso cref="AutomationPeer.GetAutomationControlTypeCore"/>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Edit;
		}

		#endregion // GetAutomationControlTypeCore

		#region GetClassNameCore

		/// <summary>
		/// Returns the class name of the object that is associated with <see cref="SpinEditorBase"/>
		/// </summary>
		/// <returns>The class name of the <see cref="SpinEditorBase"/></returns>
		/// <seealso cref="Infragistics.Controls.Editors.Primitives.SpinEditorBase"/>
		/// <seealso cref="AutomationPeer.GetClassNameCore"/>
		protected override string GetClassNameCore()
		{
			return this.Owner.GetType().Name;
		}
		#endregion // GetClassNameCore

		#region GetNameCore

		/// <summary>
		/// Returns the name of an element that is associated with this <see cref="SpinEditorBase"/>
		/// </summary>
		/// <returns>The name of the element, or its current text when no name is set</returns>
		/// <seealso cref="Infragistics.Controls.Editors.Primitives.SpinEditorBase"/>
		/// <seealso cref="AutomationPeer.GetNameCore"/>
		protected override string GetNameCore()
		{
			// With no automation name set, the editor is announced by its current text.
			string name = base.GetNameCore();
			if (String.IsNullOrEmpty(name))
				name = ((IValueProvider)this).Value;
			return name;
		}
		#endregion // GetNameCore

		#region GetPattern

		/// <summary>
		/// Returns the automation pattern for the requested pattern interface.
		/// </summary>
		/// <param name="patternInterface">One of the supported pattern interfaces</param>
		public override object GetPattern(PatternInterface patternInterface)
		{
			// Returning this peer for the Value pattern makes the IValueProvider members below the
			// answer to Value requests.
			if (patternInterface == PatternInterface.Value)
				return this;

			return base.GetPattern(patternInterface);
		}
		#endregion // GetPattern
		#endregion // Base class overrides

        #region Methods

        #region Private

        #region Control

        private SpinEditorBase Control
        {
            get { return (SpinEditorBase)this.Owner; }
        }
        #endregion // Control
        #endregion // Private

        #region Internal

        #region RaiseValuePropertyChangedEvent

        internal void RaiseValuePropertyChangedEvent(string oldValue, string newValue)
        {
            // The check goes through the virtual GetPattern, so a derived peer that stops
            // returning the Value pattern raises nothing here.
            if (this.GetPattern(PatternInterface.Value) != null)
                this.RaisePropertyChangedEvent(ValuePatternIdentifiers.ValueProperty, oldValue, newValue);
        }

        #endregion //RaiseValuePropertyChangedEvent

        #region RaiseReadOnlyPropertyChangedEvent

        internal void RaiseReadOnlyPropertyChangedEvent(bool oldValue, bool newValue)
        {
            if (this.GetPattern(PatternInterface.Value) != null)
                this.RaisePropertyChangedEvent(ValuePatternIdentifiers.IsReadOnlyProperty, oldValue, newValue);
        }

        #endregion //RaiseReadOnlyPropertyChangedEvent
        #endregion // Internal

        #endregion // Methods

        #region IValueProvider Members

        bool IValueProvider.IsReadOnly
        {
            get { return Control.IsReadOnly; }
        }

        void IValueProvider.SetValue(string value)
        {
            // Disabled editors reject the call; otherwise the string is assigned straight to the
            // editor's Text.
            if (this.IsEnabled() == false)
                throw new ElementNotEnabledException();

            Control.Text = value;
        }

        string IValueProvider.Value
        {
            get { return Control.Text; }
        }

        #endregion
    }
    #endregion //SpinEditorBaseAutomationPeer

    #region SpinEditorWithDropDownAutomationPeer<T>

    /// <summary>
	/// Exposes <see cref="SpinEditorWithDropDown{T}"/> and deriving types to UI automation.
	/// </summary>
	public class SpinEditorWithDropDownAutomationPeer<T> : SpinEditorBaseAutomationPeer, IExpandCollapseProvider
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of <see cref="SpinEditorWithDropDownAutomationPeer{T}"/>.
		/// </summary>
		/// <param name="owner">The <see cref="SpinEditorWithDropDown{T}"/> to expose.</param>
		public SpinEditorWithDropDownAutomationPeer(SpinEditorWithDropDown<T> owner)
			: base(owner)
		{
		}

		#endregion // Constructor

        #region Base class overrides

        #region GetPattern

		/// <summary>
		/// Returns the automation pattern for the requested pattern interface.
		/// </summary>
		/// <param name="patternInterface">One of the supported pattern interfaces</param>
		public override object GetPattern(PatternInterface patternInterface)
		{
			// Adds ExpandCollapse; the Value pattern still comes from the base peer.
			if (patternInterface == PatternInterface.ExpandCollapse)
				return this;

			return base.GetPattern(patternInterface);
        }
        #endregion // GetPattern
        #endregion // Base class overrides

        #region Methods

        #region Private

        #region Control

        private SpinEditorWithDropDown<T> Control
        {
            get { return (SpinEditorWithDropDown<T>)this.Owner; }
        }
        #endregion // Control
        #endregion // Private

        #region Internal

        #region RaiseExpandCollapseChanged

        // Store the last expand state returned
        private Nullable<ExpandCollapseState> _lastReturnedExpandState;

        /// <summary>
        /// Raises only when a client has already read ExpandCollapseState and some client listens
        /// for property changes. Reading the state here also updates the cache. For example, with
        /// Collapsed cached and the drop-down now open, the event goes Collapsed to Expanded and
        /// Expanded is cached, so a second call raises nothing.
        /// </summary>
        internal void RaiseExpandCollapseChanged()
        {
            if (_lastReturnedExpandState.HasValue && AutomationPeer.ListenerExists(AutomationEvents.PropertyChanged))
            {
                ExpandCollapseState oldValue = _lastReturnedExpandState.Value;
                ExpandCollapseState newValue = ((IExpandCollapseProvider)this).ExpandCollapseState;

                if (newValue != oldValue)
                {
                    this.RaisePropertyChangedEvent(ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty, oldValue, newValue);
                }
            }
        }

        #endregion //RaiseExpandCollapseChanged
        #endregion // Internal

        #endregion // Methods

        #region IExpandCollapseProvider Members

        void IExpandCollapseProvider.Collapse()
        {
            // Collapse and Expand both reject a disabled editor first, then set IsDropDownOpen.
            if (this.IsEnabled() == false)
                throw new ElementNotEnabledException();

            Control.IsDropDownOpen = false;
        }

        void IExpandCollapseProvider.Expand()
        {
            if (this.IsEnabled() == false)
                throw new ElementNotEnabledException();

            Control.IsDropDownOpen = true;
        }

        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
                // Each read records the value returned, which becomes the old value for the next
                // RaiseExpandCollapseChanged.
                if(Control.IsDropDownOpen)
                    _lastReturnedExpandState = ExpandCollapseState.Expanded;
                else
                    _lastReturnedExpandState = ExpandCollapseState.Collapsed;

                return _lastReturnedExpandState.Value;
            }
        }

        #endregion
    }
    #endregion //SpinEditorWithDropDownAutomationPeer<T>
}
