// Stand-in for the maker's menus library: a context menu with its own placement modes, and the manager that attaches a menu to an element. Written from its callers in src/.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfPlacementMode = System.Windows.Controls.Primitives.PlacementMode;

namespace Infragistics.Controls.Menus
{
	/// <summary>Where a menu opens: Mouse below the mouse pointer, MousePoint at it.</summary>
	public enum PlacementMode { Mouse, MousePoint }

	/// <summary>How a manager opens its menu: None only by code (IsOpen), RightClick when its element is right-clicked.</summary>
	public enum OpenMode { None, RightClick }

	/// <summary>A context menu whose <see cref="Placement"/> is given in this library's placement modes.</summary>
	public class XamContextMenu : ContextMenu
	{
		public static new readonly DependencyProperty PlacementProperty = DependencyProperty.Register("Placement",
			typeof(PlacementMode), typeof(XamContextMenu), new PropertyMetadata(PlacementMode.MousePoint, OnPlacementChanged));

		public XamContextMenu()
		{
			base.Placement = WpfPlacementMode.MousePoint;
		}

		public new PlacementMode Placement
		{
			get { return (PlacementMode)this.GetValue(PlacementProperty); }
			set { this.SetValue(PlacementProperty, value); }
		}

		private static void OnPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ContextMenu)d).Placement = Primitives.MenuPlacement.ToWpf((PlacementMode)e.NewValue);
		}
	}

	/// <summary>Holds the menu of the element it is attached to (through <see cref="ContextMenuService"/>) and opens it as <see cref="OpenMode"/> says.</summary>
	public class ContextMenuManager
	{
		private UIElement _element;

		public XamContextMenu ContextMenu { get; set; }

		public OpenMode OpenMode { get; set; }

		internal void Attach(UIElement element)
		{
			if (_element != null)
				_element.MouseRightButtonUp -= this.OnElementRightButtonUp;

			_element = element;

			if (_element != null)
				_element.MouseRightButtonUp += this.OnElementRightButtonUp;
		}

		private void OnElementRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			XamContextMenu menu = this.ContextMenu;
			if (e.Handled || this.OpenMode != OpenMode.RightClick || menu == null)
				return;

			menu.PlacementTarget = _element;
			menu.Placement = PlacementMode.MousePoint;
			menu.IsOpen = true;
			e.Handled = true;
		}
	}

	/// <summary>Attaches a <see cref="ContextMenuManager"/> to an element.</summary>
	public static class ContextMenuService
	{
		public static readonly DependencyProperty ManagerProperty = DependencyProperty.RegisterAttached("Manager",
			typeof(ContextMenuManager), typeof(ContextMenuService), new PropertyMetadata(null, OnManagerChanged));

		public static void SetManager(DependencyObject d, ContextMenuManager value)
		{
			d.SetValue(ManagerProperty, value);
		}

		private static void OnManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue != null)
				((ContextMenuManager)e.OldValue).Attach(null);

			if (e.NewValue != null)
				((ContextMenuManager)e.NewValue).Attach(d as UIElement);
		}
	}
}

namespace Infragistics.Controls.Menus.Primitives
{
	/// <summary>Maps this library's placement modes to the framework's.</summary>
	internal static class MenuPlacement
	{
		internal static WpfPlacementMode ToWpf(PlacementMode mode)
		{
			return mode == PlacementMode.Mouse ? WpfPlacementMode.Mouse : WpfPlacementMode.MousePoint;
		}
	}
}
