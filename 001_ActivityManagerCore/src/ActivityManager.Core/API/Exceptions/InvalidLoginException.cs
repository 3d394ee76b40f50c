/*
 * Exception with no custom message or data; its only constructor takes no arguments.
 */
using System;

namespace ActivityManager.Core.API.Exceptions
{
	public class InvalidLoginException : Exception
	{
		public InvalidLoginException() : base() { }
	}
}
