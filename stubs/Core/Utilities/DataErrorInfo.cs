// Stand-in for the maker's core library: error information reported by data-bound components, its severity, and cancellable event arguments. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Infragistics
{
	/// <summary>How serious an error is; a blocking or critical error stops the component from working with its data.</summary>
	public enum ErrorSeverity
	{
		Error,
		BlockingError,
		Critical,
	}

	/// <summary>Describes an error, or a list of errors, with a text for the user and one for diagnostics.</summary>
	public class DataErrorInfo
	{
		private readonly ReadOnlyCollection<DataErrorInfo> _errorList;

		public DataErrorInfo(string userErrorText)
		{
			this.UserErrorText = userErrorText;
		}

		public DataErrorInfo(Exception exception)
			: this(exception != null ? exception.Message : null)
		{
			this.Exception = exception;
		}

		private DataErrorInfo(IList<DataErrorInfo> errors)
			: this(string.Join(Environment.NewLine, errors.Select(e => e.UserErrorText).Where(t => !string.IsNullOrEmpty(t))))
		{
			_errorList = new ReadOnlyCollection<DataErrorInfo>(errors.ToArray());
			this.Severity = errors.Max(e => e.Severity);
		}

		public string UserErrorText { get; set; }

		public string DiagnosticText { get; set; }

		public Exception Exception { get; private set; }

		/// <summary>The object that the error concerns.</summary>
		public object Context { get; set; }

		public ErrorSeverity Severity { get; set; }

		/// <summary>The errors that a list error holds; null for a single error.</summary>
		public ReadOnlyCollection<DataErrorInfo> ErrorList
		{
			get { return _errorList; }
		}

		/// <summary>Returns null for no errors, the error itself for one, otherwise a list error holding them all.</summary>
		public static DataErrorInfo CreateFromList(IList<DataErrorInfo> errors)
		{
			if (errors == null || errors.Count == 0)
				return null;

			if (errors.Count == 1)
				return errors[0];

			return new DataErrorInfo(errors);
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(this.DiagnosticText) ? this.UserErrorText : this.UserErrorText + " (" + this.DiagnosticText + ")";
		}
	}

	/// <summary>Event arguments for an action that a handler can cancel.</summary>
	public class CancellableEventArgs : EventArgs
	{
		public bool Cancel { get; set; }
	}
}
