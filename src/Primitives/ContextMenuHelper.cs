/*
 * Shows, tracks and retires the single context menu that a control displays. Requests come from
 * three places: the root element's ContextMenuOpening event, a mouse event passed to
 * ShowContextMenu, or code that names a menu area. The derived class maps a source element to a
 * menu through ShowContextMenuForSource and decides whether a menu may be shown through
 * CanDisplayContextMenu. The area-based overload looks the menu up in MenuProvider, applies
 * placement and assigns CurrentMenu. That setter wires the Closed and owner Unloaded handlers,
 * registers the shared manager and command target, and posts a deferred reset of the menu it
 * replaces. Closing the menu clears CurrentMenu again, and changing MenuProvider or RootElement
 * closes any open menu.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Controls.Menus;

namespace Infragistics.Controls.Primitives
{
    /// <summary>
    /// Provides methods for managing context menu display logic in a control. This type is required to manage context menus in a way that respects expectations in various scenarios, such as where a control both has its own context menu (displayed when right clicked) but also supports showing commands in a context menu from app-specific code.
    /// </summary>
	abstract class ContextMenuHelper<TControl, TResourceProvider, TResourceProviderKey, TShowContext>
		where TControl : Control
		where TResourceProvider : ResourceProvider<TResourceProviderKey>
		where TResourceProviderKey : struct
	{
		#region Member Variables

		/// <summary>
		/// The control whose Unloaded event ends the current menu, which carries the attached
		/// manager and which becomes the command target of every menu shown.
		/// </summary>
		TControl _owner;

		/// <summary>
		/// Changed only through CurrentMenu, so event subscriptions are always added and removed in
		/// pairs.
		/// </summary>
		XamContextMenu _currentMenu;

		TResourceProvider _menuProvider;

		/// <summary>
		/// One manager is reused for every menu, and only its ContextMenu value changes as menus
		/// come and go.
		/// </summary>
		ContextMenuManager _menuManager;

		FrameworkElement _rootElement;

		/// <summary>
		/// The last replaced menu whose posted reset has not run yet. It is cleared when the reset
		/// runs, or when the same menu becomes current again, which cancels the reset.
		/// </summary>
		XamContextMenu _menuPendingCleanUp;

		#endregion // Member Variables

		#region Constructor

		internal ContextMenuHelper(TControl owner)
		{
			CoreUtilities.ValidateNotNull(owner);
			_owner = owner;
			_menuManager = new ContextMenuManager();
			// With OpenMode None, menus in this class are opened only by setting IsOpen.
			_menuManager.OpenMode = OpenMode.None;
		}

		#endregion // Constructor

		#region Methods

        /// <summary>
        /// When overridden in a derived class, determines whether a context menu associated with the given area can be displayed for the given context at the current time.
        /// </summary>
        /// <param name="menuArea">The area that has the context menu.</param>
        /// <param name="context">An optional context object associated with the context menu request.</param>
        /// <returns>True if contect menu can be displayed, false otherwise.</returns>
        protected abstract bool CanDisplayContextMenu(TResourceProviderKey menuArea, TShowContext context);

        /// <summary>
        /// When overridden in a derived class, notifies that the conditions that determine whether commands can execute may have changed.
        /// </summary>
        protected abstract void NotifyCanExecuteChanged();

        /// <summary>
        /// When overridden in a derived class, shows a context menu triggered from the given source element.
        /// </summary>
        /// <param name="originalSource">The source of the event that triggered the context menu display - usually the value of "OriginalSource" from a mouse right button event.</param>
        /// <param name="getPositionCallback">A method that can be invoked to retrieve a <see cref="Point"/> relative to the control's root element that should be used for positioning the context menu.</param>
        /// <param name="checkOnly">If True, this method returns a value indicating whether the context menu can be shown. If False, this method attempts to display the context menu.</param>
        /// <returns>True if contect menu can be displayed, false otherwise.</returns>
        protected abstract bool ShowContextMenuForSource(DependencyObject originalSource, Func<FrameworkElement, Point> getPositionCallback, bool checkOnly);

        /// <summary>
        /// Handlers are removed from the old menu before they are added to the new one, so the
        /// owner's Unloaded event never holds two subscriptions. Assigning the same menu again does
        /// nothing, including no second opening notification.
        /// </summary>
        private XamContextMenu CurrentMenu
		{
			get { return _currentMenu; }
			set
			{
				if (value != _currentMenu)
				{
					#region Cleanup

					if (_currentMenu != null)
					{
						_owner.Unloaded -= OnOwnerUnloaded;
						_currentMenu.Closed -= OnMenuClosed;
						_menuManager.ContextMenu = null;
                        Infragistics.Controls.Menus.ContextMenuService.SetManager(_owner, null);
						_menuPendingCleanUp = _currentMenu;

                        // The reset only acts if the menu is still pending. For example, menu A
                        // closes, so A becomes pending and a reset is posted. If A is shown again
                        // before the post runs, the initialize step clears the pending value, the
                        // callback sees a mismatch, and the placement just set on A survives.
                        SendOrPostCallback removeLoaded = delegate(object o)
                        {
                            // If the menu changed, our effort will have been wasted anyway, since we'd
                            // be removing the menu from the new event handler. So only act if the new
                            // value is equal to the value at the time we posted this action.
                            if (o == _menuPendingCleanUp)
                            {
                                XamContextMenu menu = o as XamContextMenu;
                                _menuPendingCleanUp = null;
                                // The retired menu's command target is cleared before
                                // the derived-class cleanup hook sees it.
                                Infragistics.Controls.Commanding.SetCommandTarget(menu, null);
                                CleanOldContextMenu(menu);
                                // Placement values from this display are cleared so a later
                                // display that does not set them starts from the defaults.
                                menu.ClearValue(XamContextMenu.PlacementProperty);
                                menu.ClearValue(XamContextMenu.PlacementRectangleProperty);
                                menu.ClearValue(XamContextMenu.PlacementTargetProperty);
                            }
                        };

                        // The parameterless constructor binds to the current thread's dispatcher,
                        // so Post queues the reset to run after the current work, such as the
                        // Closed event, finishes.
                        DispatcherSynchronizationContext syncContext = new DispatcherSynchronizationContext();
                        syncContext.Post(removeLoaded, _currentMenu);
					}
					#endregion // Cleanup

					_currentMenu = value;

					#region Initialize
					if (_currentMenu != null)
					{
						// Reusing the menu that is waiting for its reset cancels that reset; see
						// the callback above.
						if (value == _menuPendingCleanUp)
						{
							_menuPendingCleanUp = null;
						}

						_owner.Unloaded += OnOwnerUnloaded;
						_currentMenu.Closed += OnMenuClosed;
						_menuManager.ContextMenu = _currentMenu;
                        Infragistics.Controls.Menus.ContextMenuService.SetManager(_owner, _menuManager);
                        Commanding.SetCommandTarget(_currentMenu, _owner);
						// This runs only when a different, non-null menu becomes current.
						this.RaiseContextMenuOpening(value);
					}
					#endregion // Initialize
				}
			}
		}

		/// <summary>
		/// Returns or sets the object that provides access to the context menu associated with the given area.
		/// </summary>
		public TResourceProvider MenuProvider
		{
			get { return _menuProvider; }
			set
			{
				// Any menu from the old provider is closed before the provider is swapped.
				if (value != _menuProvider)
				{
					this.CloseMenu();
					_menuProvider = value;
				}
			}
		}

		/// <summary>
		/// Returns or sets the element on which position computations are based. This is usually the "root" control from a ControlTemplate.
		/// </summary>
		public FrameworkElement RootElement
		{
			get { return _rootElement; }
			set
			{
				if (value != _rootElement)
				{
                    // Moves the ContextMenuOpening subscription to the new element. A null value
                    // detaches it entirely.
                    if (_rootElement != null)
                    {
                        _rootElement.ContextMenuOpening -= OnContextMenuOpening;
                    }

					_rootElement = value;

                    if (_rootElement != null)
                    {
                        _rootElement.ContextMenuOpening += OnContextMenuOpening;
                    }

                    this.CloseMenu();
				}
			}
		}

		/// <summary>
		/// Invoked to perform cleanup of the given menu when a new context menu is about to be displayed.
		/// </summary>
		/// <param name="oldMenu">The menu about to be replaced</param>
		protected virtual void CleanOldContextMenu(XamContextMenu oldMenu)
		{
			// no-op, for derived classes
		}

		/// <summary>
		/// Invoked to get the position for a context menu opened via <see cref="Key.Application"/>.
		/// </summary>
		/// <param name="srcElement">The original source element used when the event was raised.</param>
		protected virtual Point GetPositionForKeyboardContextMenu(FrameworkElement srcElement)
		{
			// The default is the centre of the source element, so a 200 by 100 element gives the
			// point (100, 50).
			return new Point(srcElement.ActualWidth / 2.0, srcElement.ActualHeight / 2.0);
		}

		/// <summary>
		/// Invoked to perform any additional initialization on a context menu before it is displayed.
		/// </summary>
		/// <param name="menu">The context menu to be displayed.</param>
		/// <param name="menuArea">Identifies which kind of area this menu was loaded for.</param>
		/// <param name="context">The context that is being shown.</param>
		protected virtual void InitializeContextMenuBeforeShow(XamContextMenu menu, TResourceProviderKey menuArea, TShowContext context)
		{
			// no-op
		}

		/// <summary>
		/// Invoked when a context menu is about to be opened.
		/// </summary>
		/// <param name="menu">The context menu about to be opened</param>
		protected virtual void RaiseContextMenuOpening(XamContextMenu menu)
		{
			// no-op, for derived classes
		}

		/// <summary>
		/// Closes the context menu displayed by the control, if any.
		/// </summary>
		public void CloseMenu()
		{
			// This only closes the menu. The reference is dropped by OnMenuClosed when the menu
			// raises Closed, not here.
			if (_currentMenu != null)
				_currentMenu.IsOpen = false;
		}

		/// <summary>
		/// Attempts to show a context menu based on a <see cref="MouseButtonEventArgs"/> instance.
		/// </summary>
		/// <param name="e">Arguments containing details of the event that led to the attempted display of a context menu.</param>
		/// <returns>True if the context menu was shown.</returns>
		public bool ShowContextMenu(MouseButtonEventArgs e)
		{
			// A non-DependencyObject source arrives as null. e.GetPosition serves as the callback
			// and returns the mouse point relative to whichever element it is given.
			bool retVal = this.ShowContextMenuForSource(e.OriginalSource as DependencyObject, e.GetPosition, false);

			// The event is marked handled only when a menu actually opened, so an unhandled click
			// keeps routing.
			if (retVal)
				e.Handled = true;

			return retVal;
		}

		/// <summary>
		/// Attempts to show a context menu based on area.
		/// </summary>
		/// <param name="menuArea">Identifies the menu area for which to attempt display.</param>
		/// <param name="checkOnly">If True, this method returns a value indicating whether the context menu can be shown. If False, this method attempts to display the context menu.</param>
		/// <param name="placement">Identifies where the context menu should be placed.</param>
		/// <param name="placementTarget">Identifies the element to which placement should relate if <paramref name="placement"/> is on of the target-relative values.</param>
		/// <param name="placementRectangle">Identifies the region (relative to the <paramref name="placementTarget"/> to use for placement, if <paramref name="placement"/> is on of the target-relative values.</param>
		/// <param name="context">Optional, additional context for the menu.</param>
		/// <returns>True if the context menu was shown (or could have been shown if <paramref name="checkOnly"/> is true), otherwise false.</returns>
		public bool ShowContextMenu(TResourceProviderKey menuArea, bool checkOnly, PlacementMode placement, UIElement placementTarget, Rect placementRectangle, TShowContext context = default(TShowContext))
		{
			bool hasMenu;

			// The hasMenu result is discarded by this overload.
			return ShowContextMenu(menuArea, checkOnly, placement, placementTarget, placementRectangle, context, out hasMenu);
		}

		/// <summary>
		/// Attempts to show a context menu based on area.
		/// </summary>
		/// <param name="menuArea">Identifies the menu area for which to attempt display.</param>
		/// <param name="checkOnly">If True, this method returns a value indicating whether the context menu can be shown. If False, this method attempts to display the context menu.</param>
		/// <param name="placement">Identifies where the context menu should be placed.</param>
		/// <param name="placementTarget">Identifies the element to which placement should relate if <paramref name="placement"/> is on of the target-relative values.</param>
		/// <param name="placementRectangle">Identifies the region (relative to the <paramref name="placementTarget"/> to use for placement, if <paramref name="placement"/> is on of the target-relative values.</param>
		/// <param name="context">Optional, additional context for the menu.</param>
		/// <param name="hasMenu">Indicates whether a context can be shown in the given area.</param>
		/// <returns>True if the context menu was shown (or could have been shown if <paramref name="checkOnly"/> is true), otherwise false.</returns>
		public bool ShowContextMenu(TResourceProviderKey menuArea, bool checkOnly, PlacementMode placement, UIElement placementTarget, Rect placementRectangle, TShowContext context, out bool hasMenu)
		{
			// Only a real show closes the open menu; a check-only call leaves it alone.
			if (!checkOnly)
				this.CloseMenu();

			// A null provider, or an entry that is not a XamContextMenu, yields no menu and
			// hasMenu false.
			XamContextMenu menu = _menuProvider == null ? null : _menuProvider[menuArea] as XamContextMenu;
			hasMenu = menu != null;

			// A menu with no Items and no ItemsSource still sets hasMenu to true but is never
			// shown.
			if (menu == null || (menu.Items.Count == 0 && menu.ItemsSource == null))
				return false;

			// Check-only returns before CanDisplayContextMenu, so a check can report true where a
			// real show would be refused.
			if (checkOnly)
				return true;

			if (!this.CanDisplayContextMenu(menuArea, context))
				return false;

			// Placement is set before the derived hook, so InitializeContextMenuBeforeShow can
			// override it.
			menu.Placement = placement;
			menu.PlacementRectangle = placementRectangle;
			menu.PlacementTarget = placementTarget;

			this.InitializeContextMenuBeforeShow(menu, menuArea, context);

			// The menu becomes current before it opens, so its Closed handler is already attached.
			// Command state is refreshed against the new target before display.
			this.CurrentMenu = menu;
			this.NotifyCanExecuteChanged();
			menu.IsOpen = true;

			// If the menu didn't open successfully, clear it from our references
			if (menu == this.CurrentMenu && !menu.IsOpen)
				this.CurrentMenu = null;

			// The result reports the menu's actual open state, not just the attempt.
			return menu.IsOpen;
		}
		#endregion // Methods

		#region Event Handling

		private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			Func<FrameworkElement, Point> getPositionCallback;
			// WPF reports both cursor values as -1 when the menu was requested from the keyboard.
			if (e.CursorLeft == -1 && e.CursorTop == -1)
			{
				getPositionCallback = GetPositionForKeyboardContextMenu;
			}
			else
			{
				Point sourcePoint = new Point(e.CursorLeft, e.CursorTop);
				DependencyObject src = e.OriginalSource as DependencyObject;

				// A ContentElement is not a visual and cannot be transformed, so its logical
				// parents are walked up to a UIElement. If none is found, the event is left
				// unhandled.
				while (src is System.Windows.ContentElement)
					src = System.Windows.LogicalTreeHelper.GetParent(src);

                if (!(src is UIElement))
                    return;

				// The cursor point is relative to the source, and the callback converts it lazily
				// into the coordinates of the element it is given. TransformToAncestor requires
				// that element to be a visual ancestor of the source.
				getPositionCallback = f => ((UIElement)src).TransformToAncestor(f).Transform(sourcePoint);
			}


			// The original source is passed on, not the UIElement found by the walk above.
			bool retVal = this.ShowContextMenuForSource(e.OriginalSource as DependencyObject, getPositionCallback, false);
			if (retVal)
				e.Handled = true;
		}

		private void OnMenuClosed(object sender, EventArgs e)
		{
			// A Closed event from a menu that has already been replaced is ignored, so it cannot
			// clear the newer menu.
			if (_currentMenu == sender)
				this.CurrentMenu = null;
		}
		private void OnOwnerUnloaded(object sender, RoutedEventArgs e)
		{
			// Unloading only closes the menu; tracking is released through the Closed handler.
			if (_currentMenu != null)
				_currentMenu.IsOpen = false;
		}

		#endregion // Event Handling
	}
}
