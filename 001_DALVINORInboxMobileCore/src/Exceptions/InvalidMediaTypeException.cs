/*
 * Signals an invalid media type with a message and nothing more.
 */
using System;

namespace DALVINOR.Inbox.Mobile.Core.Exceptions
{
	public class InvalidMediaTypeException : Exception
	{
		public InvalidMediaTypeException(string message)
			: base(message)
		{

		}
	}
}
