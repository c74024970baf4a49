/*
 * Signals a failed HTTP response, keeping its status code in a read-only property beside the
 * message.
 */
using System;
using System.Net;

namespace DALVINOR.Inbox.Mobile.Core.Exceptions
{
	public class UnsuccessfulStatusCodeException : Exception
	{
		public HttpStatusCode StatusCode { get; }

		public UnsuccessfulStatusCodeException(string message, HttpStatusCode statusCode)
		: base(message)
		{
			StatusCode = statusCode;
		}
	}
}
