using System;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// A sentinel transaction indicating that new transactions should not be created. If an
	/// instance of this object has <see cref="IDisposable.Dispose()"/> called then <see cref="ITransaction"/>
	/// will not be able to be used for further transactions.
	/// </summary>
	internal class NestedTransaction : ITransaction, IDisposable
	{
		private ITransaction _transaction;

		public NestedTransaction(ITransaction transaction)
		{
			_transaction = transaction;
		}

		void IDisposable.Dispose()
		{
			_transaction = null;
		}

		void ITransaction.Cancel()
		{
			if (null != _transaction)
				_transaction.Cancel();
		}

		void ITransaction.Commit()
		{
			// nothing here, the outer commit would be non-nested and would end up notifying
			// correctly
		}

		bool ITransaction.OnTaskChanging(ProjectTask task)
		{
			return _transaction != null && _transaction.OnTaskChanging(task);
		}

		bool ITransaction.IsCancelling
		{
			get { return _transaction != null && _transaction.IsCancelling; }
		}

		ITransaction ITransaction.RootTransaction
		{
			get { return null != _transaction ? _transaction.RootTransaction : this; }
		}

		public static readonly NestedTransaction Empty = new NestedTransaction(null);		
	}
}
