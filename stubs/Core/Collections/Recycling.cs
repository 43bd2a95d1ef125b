// Stand-in for the maker's core library: element recycling (containers, the manager that attaches and releases their elements in panels, object factories). Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics
{
	#region Factories

	public interface IObjectFactory<T>
	{
		T Create();
		Type Type { get; }
	}

	public class ObjectFactory<T> : IObjectFactory<T> where T : new()
	{
		public T Create()
		{
			return new T();
		}

		public Type Type
		{
			get { return typeof(T); }
		}
	}

	#endregion // Factories

	#region ISupportRecycling

	/// <summary>An item that is shown through an element borrowed from a panel's pool while it is attached.</summary>
	public interface ISupportRecycling
	{
		FrameworkElement AttachedElement { get; }
	}

	internal interface IRecyclingContainer : ISupportRecycling
	{
		Type ElementType { get; }
		bool IsDirty { get; }
		FrameworkElement CreateElement();
		void Attach(FrameworkElement element);
		bool Releasing(FrameworkElement element);
		void Released(FrameworkElement element);
	}

	#endregion // ISupportRecycling

	#region RecyclingContainer<TElement>

	/// <summary>The base of a recyclable item whose elements are of type <typeparamref name="TElement"/>.</summary>
	public abstract class RecyclingContainer<TElement> : IRecyclingContainer where TElement : FrameworkElement
	{
		public FrameworkElement AttachedElement { get; private set; }

		/// <summary>Set when attaching changed the element so that it has to be measured again.</summary>
		public bool IsDirty { get; protected set; }

		protected abstract TElement CreateInstanceOfRecyclingElement();

		protected virtual Type RecyclingElementType
		{
			get { return typeof(TElement); }
		}

		protected virtual void OnElementAttached(TElement element)
		{
		}

		/// <summary>Returns false when the element may not go back to the pool (it is then removed from the panel).</summary>
		protected virtual bool OnElementReleasing(TElement element)
		{
			return true;
		}

		protected virtual void OnElementReleased(TElement element)
		{
		}

		Type IRecyclingContainer.ElementType { get { return this.RecyclingElementType; } }
		FrameworkElement IRecyclingContainer.CreateElement() { return this.CreateInstanceOfRecyclingElement(); }
		bool IRecyclingContainer.Releasing(FrameworkElement element) { return this.OnElementReleasing((TElement)element); }

		void IRecyclingContainer.Attach(FrameworkElement element)
		{
			this.AttachedElement = element;
			this.OnElementAttached((TElement)element);
		}

		void IRecyclingContainer.Released(FrameworkElement element)
		{
			this.AttachedElement = null;
			this.OnElementReleased((TElement)element);
		}
	}

	#endregion // RecyclingContainer<TElement>

	#region RecyclingManager

	/// <summary>Keeps, per panel, the attached items and the pool of released elements, which stay children of the panel.</summary>
	public class RecyclingManager
	{
		public static readonly RecyclingManager Manager = new RecyclingManager();

		private readonly ConditionalWeakTable<Panel, PanelState> _panels = new ConditionalWeakTable<Panel, PanelState>();

		private class PanelState
		{
			internal readonly List<FrameworkElement> Available = new List<FrameworkElement>();
			internal readonly List<IRecyclingContainer> Attached = new List<IRecyclingContainer>();
		}

		/// <summary>Gives the item an element: a released one of its type from the panel's pool, or a new child of the panel.</summary>
		public void AttachElement(ISupportRecycling item, Panel panel)
		{
			var container = (IRecyclingContainer)item;

			if (container.AttachedElement != null)
				return;

			PanelState state = _panels.GetOrCreateValue(panel);
			FrameworkElement element = state.Available.Find(e => e.GetType() == container.ElementType);

			if (element != null)
				state.Available.Remove(element);
			else
			{
				element = container.CreateElement();
				panel.Children.Add(element);
			}

			state.Attached.Add(container);
			container.Attach(element);

			if (container.IsDirty)
				element.InvalidateMeasure();
		}

		/// <summary>Takes the item's element back into the panel's pool.</summary>
		public void ReleaseElement(ISupportRecycling item, Panel panel)
		{
			var container = (IRecyclingContainer)item;
			FrameworkElement element = container.AttachedElement;

			if (element == null)
				return;

			PanelState state = _panels.GetOrCreateValue(panel);

			if (container.Releasing(element))
				state.Available.Add(element);
			else
				panel.Children.Remove(element);

			state.Attached.Remove(container);
			container.Released(element);
		}

		public void ReleaseAll(Panel panel)
		{
			PanelState state;

			if (_panels.TryGetValue(panel, out state))
			{
				foreach (IRecyclingContainer container in state.Attached.ToArray())
					this.ReleaseElement(container, panel);
			}
		}

		/// <summary>The released elements pooled in the panel.</summary>
		public IList<FrameworkElement> GetAvailableElements(Panel panel)
		{
			PanelState state;

			return _panels.TryGetValue(panel, out state) ? state.Available.AsReadOnly() : (IList<FrameworkElement>)new FrameworkElement[0];
		}
	}

	#endregion // RecyclingManager
}

namespace Infragistics.Controls.Primitives
{
	/// <summary>Arranges elements that are not to be seen outside of the panel's visible area.</summary>
	public static class PanelHelper
	{
		private const double OutOfView = -100000;

		public static void ArrangeOutOfView(UIElement element)
		{
			element.Arrange(new Rect(new Point(OutOfView, OutOfView), element.DesiredSize));
		}

		/// <summary>Arranges the released elements that the panel pools out of view.</summary>
		public static void ArrangeReleasedElements(Panel panel)
		{
			foreach (FrameworkElement element in RecyclingManager.Manager.GetAvailableElements(panel))
				ArrangeOutOfView(element);
		}
	}
}
