/*
 * Small string helpers for log messages: an exception summary, a stack trace, and a short
 * class-name prefix.
 */
using System;

using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Logging
{
	public class LogFormat
	{
		public static string Exception(System.Exception t)
		{
			return "Caught " + t.Message;
		}
		
		public static string StackTrace(System.Exception t)
		{
			return ExceptionHelper.GetStackTraceFromException(null, t);
		}

		/// <summary>
		/// Example: Zentevik.A.Foo gives "Foo: ". A name with no dot, or with its last dot at index
		/// 0, is kept whole.
		/// </summary>
		public static string ClassName(object obj)
		{
			string typeName = obj.GetType().FullName;
			int i = typeName.LastIndexOf(".");
			if (i > 0)
			{
				return typeName.Substring(i + 1) + ": ";
			}
			return typeName + ": ";
		}
	}
}
