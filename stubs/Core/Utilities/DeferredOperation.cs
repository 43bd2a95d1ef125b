// Stand-in for the maker's core library: an operation posted once to the dispatcher, which can be cancelled until it runs. Written from its callers in src/.
using System;
using System.Windows.Threading;

namespace Infragistics
{
	/// <summary>Posts an action to the dispatcher of the thread that created it; at most one post is pending.</summary>
	public class DeferredOperation
	{
		private readonly Action _action;
		private readonly Dispatcher _dispatcher;
		private object _pendingToken; // identifies the post that may still run

		public DeferredOperation(Action action)
		{
			CoreUtilities.ValidateNotNull(action, "action");
			_action = action;
			_dispatcher = Dispatcher.CurrentDispatcher;
		}

		public bool IsOperationPending
		{
			get { return _pendingToken != null; }
		}

		/// <summary>Posts the action unless a post is already pending.</summary>
		public void StartAsyncOperation()
		{
			if (_pendingToken != null)
				return;

			object token = new object();
			_pendingToken = token;
			_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => this.OnOperation(token)));
		}

		/// <summary>The pending post, if any, will not run the action.</summary>
		public void CancelPendingOperation()
		{
			_pendingToken = null;
		}

		private void OnOperation(object token)
		{
			if (token != _pendingToken)
				return;

			// no longer pending while the action runs, so the action may post again
			_pendingToken = null;
			_action();
		}
	}
}
