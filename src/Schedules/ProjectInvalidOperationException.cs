/*
 * An InvalidOperationException subtype, creatable only inside its assembly, with or without a
 * message.
 */
using System;

namespace Infragistics.Controls.Schedules
{
	internal class ProjectInvalidOperationException : InvalidOperationException
	{
		#region Constructors

		internal ProjectInvalidOperationException()
		{
		}

		internal ProjectInvalidOperationException(string message)
			: base(message)
		{
		}
		#endregion //Constructors
	}
}
