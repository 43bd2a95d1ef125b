// Stand-in for the maker's core library: the value-change listener interfaces and listener. Written from its callers in src/.
using System;

namespace Infragistics
{
	public interface IValueChangeListener<TItem>
	{
		void OnValueChanged(TItem item);
	}

	public interface ISupportValueChangeNotifications<TItem>
	{
		void AddListener(IValueChangeListener<TItem> listener);
		void RemoveListener(IValueChangeListener<TItem> listener);
	}

	/// <summary>Forwards each value change to a static callback together with its owner.</summary>
	public class ValueChangeListener<TOwner, TItem> : IValueChangeListener<TItem>
	{
		private readonly TOwner _owner;
		private readonly Action<TOwner, TItem> _callback;

		public ValueChangeListener(TOwner owner, Action<TOwner, TItem> callback)
		{
			if (callback == null)
				throw new ArgumentNullException("callback");

			_owner = owner;
			_callback = callback;
		}

		public void OnValueChanged(TItem item)
		{
			_callback(_owner, item);
		}
	}
}
