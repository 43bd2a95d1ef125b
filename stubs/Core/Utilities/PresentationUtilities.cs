// Stand-in for the maker's core library: element tree walks, reparenting, focus and keyboard helpers, XAML loading. Written from its callers in src/.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Infragistics.Controls
{
	/// <summary>Helpers for working with elements.</summary>
	public static class PresentationUtilities
	{
		#region Tree walks

		/// <summary>The visual parent, or the logical parent for elements outside the visual tree.</summary>
		private static DependencyObject GetParent(DependencyObject element)
		{
			if (element is Visual || element is Visual3D)
			{
				DependencyObject parent = VisualTreeHelper.GetParent(element);
				if (parent != null)
					return parent;
			}

			return LogicalTreeHelper.GetParent(element);
		}

		/// <summary>
		/// Returns the element itself or its nearest ancestor of type T that the filter accepts, walking up no further
		/// than stopAt (not included).
		/// </summary>
		public static T GetVisualAncestor<T>(DependencyObject descendant, Predicate<T> filter = null, DependencyObject stopAt = null)
			where T : DependencyObject
		{
			for (DependencyObject element = descendant; element != null && element != stopAt; element = GetParent(element))
			{
				T match = element as T;
				if (match != null && (filter == null || filter(match)))
					return match;
			}

			return null;
		}

		/// <summary>Indicates whether ancestor is the descendant itself or one of its ancestors.</summary>
		public static bool IsAncestorOf(DependencyObject ancestor, DependencyObject descendant)
		{
			if (ancestor == null)
				return false;

			for (DependencyObject element = descendant; element != null; element = GetParent(element))
			{
				if (element == ancestor)
					return true;
			}

			return false;
		}

		public static DependencyObject GetRootVisual(DependencyObject element)
		{
			DependencyObject root = element;

			for (DependencyObject parent = element != null ? GetParent(element) : null; parent != null; parent = GetParent(parent))
				root = parent;

			return root;
		}

		public static DependencyObject GetTemplatedParent(FrameworkElement element)
		{
			return element != null ? element.TemplatedParent : null;
		}

		/// <summary>Returns the topmost element of type T under the point (relative to element) that the filter accepts.</summary>
		public static T GetVisualDescendantFromRelativePoint<T>(UIElement element, Point point, Predicate<T> filter)
			where T : DependencyObject
		{
			if (element == null)
				return null;

			T result = null;

			VisualTreeHelper.HitTest(element, null, hit =>
			{
				result = GetVisualAncestor(hit.VisualHit, filter, VisualTreeHelper.GetParent(element));
				return result != null ? HitTestResultBehavior.Stop : HitTestResultBehavior.Continue;
			}, new PointHitTestParameters(point));

			return result;
		}

		public static bool TryTransformToRoot(Visual element, Visual root, out GeneralTransform transform)
		{
			transform = null;

			if (element == null || root == null || !root.IsAncestorOf(element))
				return false;

			transform = element.TransformToAncestor(root);
			return transform != null;
		}

		#endregion // Tree walks

		#region ReparentElement

		/// <summary>Adds the child to the panel (taking it from any other panel), or removes it from the panel.</summary>
		public static void ReparentElement(Panel panel, UIElement child, bool add)
		{
			if (panel == null || child == null)
				return;

			if (add)
			{
				Panel oldPanel = VisualTreeHelper.GetParent(child) as Panel;
				if (oldPanel == panel)
					return;

				if (oldPanel != null)
					oldPanel.Children.Remove(child);

				panel.Children.Add(child);
			}
			else if (panel.Children.Contains(child))
			{
				panel.Children.Remove(child);
			}
		}

		#endregion // ReparentElement

		#region Focus and keyboard

		public static DependencyObject GetElementWithKeyboardFocus()
		{
			return Keyboard.FocusedElement as DependencyObject;
		}

		public static bool HasFocus(UIElement element)
		{
			return element != null && element.IsKeyboardFocusWithin;
		}

		/// <summary>Gives the element focus unless it already holds it; returns whether it holds the focus.</summary>
		public static bool Focus(UIElement element)
		{
			if (element == null)
				return false;

			if (element.IsKeyboardFocusWithin)
				return true;

			return element.Focus() || element.IsKeyboardFocusWithin;
		}

		/// <summary>The key pressed, looking through system (Alt) and IME keys.</summary>
		public static Key GetKey(KeyEventArgs e)
		{
			CoreUtilities.ValidateNotNull(e, "e");

			switch (e.Key)
			{
				case Key.System:
					return e.SystemKey;
				case Key.ImeProcessed:
					return e.ImeProcessedKey;
				case Key.DeadCharProcessed:
					return e.DeadCharProcessedKey;
				default:
					return e.Key;
			}
		}

		/// <summary>Indicates whether the modifier keys are pressed, disregarding the ignored ones.</summary>
		public static bool IsModifierPressed(ModifierKeys modifiers, ModifierKeys ignoredModifiers)
		{
			modifiers &= ~ignoredModifiers;
			return modifiers != ModifierKeys.None && (Keyboard.Modifiers & modifiers) == modifiers;
		}

		/// <summary>Indicates whether no modifier key other than the allowed ones is pressed.</summary>
		public static bool HasNoOtherModifiers(ModifierKeys allowedModifiers)
		{
			return (Keyboard.Modifiers & ~allowedModifiers) == ModifierKeys.None;
		}

		#endregion // Focus and keyboard

		#region Bindings, XAML and messages

		public static Binding CreateBinding(string path)
		{
			return new Binding(path);
		}

		/// <summary>Returns an xmlns declaration that maps the prefix to a CLR namespace of the assembly.</summary>
		public static string CreateXmlNamespace(string prefix, string clrNamespace, Assembly assembly)
		{
			CoreUtilities.ValidateNotNull(clrNamespace, "clrNamespace");
			CoreUtilities.ValidateNotNull(assembly, "assembly");

			string name = string.IsNullOrEmpty(prefix) ? "xmlns" : "xmlns:" + prefix;
			return string.Format("{0}=\"clr-namespace:{1};assembly={2}\"", name, clrNamespace, assembly.GetName().Name);
		}

		public static object LoadXaml(string xaml)
		{
			CoreUtilities.ValidateNotNull(xaml, "xaml");
			return XamlReader.Parse(xaml);
		}

		public static MessageBoxResult ShowMessageBox(DependencyObject owner, string text, string caption, MessageBoxButton buttons)
		{
			Window window = owner != null ? Window.GetWindow(owner) : null;

			return window != null
				? MessageBox.Show(window, text, caption, buttons)
				: MessageBox.Show(text, caption, buttons);
		}

		#endregion // Bindings, XAML and messages
	}
}

namespace Infragistics.Windows
{
	using System.IO;
	using System.Windows.Resources;

	/// <summary>Helpers of the WPF controls.</summary>
	public static class Utilities
	{
		/// <summary>Loads a cursor file compiled as a resource into the assembly of the type.</summary>
		public static Cursor LoadCursor(Type type, string resourcePath)
		{
			CoreUtilities.ValidateNotNull(type, "type");

			StreamResourceInfo info = Application.GetResourceStream(CoreUtilities.BuildEmbeddedResourceUri(type.Assembly, resourcePath));
			if (info == null)
				throw new FileNotFoundException("The cursor resource was not found.", resourcePath);

			using (Stream stream = info.Stream)
				return new Cursor(stream);
		}

		public static Binding CreateBindingObject(DependencyProperty property, BindingMode mode, object source)
		{
			CoreUtilities.ValidateNotNull(property, "property");

			return new Binding { Path = new PropertyPath(property), Mode = mode, Source = source };
		}
	}
}
