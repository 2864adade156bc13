/*
 * Wraps a delegate and its arguments so they can be queued and invoked later, one subscriber at a
 * time; a subscriber that fails with a socket or remoting error, directly or wrapped by
 * reflection, is passed to the supplied removal callback so the owner can drop it.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	/// <summary>
	/// Summary description for PostedEvent.
	/// </summary>
	public struct PostedEvent
	{
		private Delegate myDelegate;
		private object[] eventArguments;
		private RemoveTargetDelegate removeDelegate;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="theDelegate">delegate to invoke</param>
		/// <param name="eventArguments">arguments passed to the delegate</param>
		/// <param name="removeDelegate">called to remove a target that cannot be reached</param>
		public PostedEvent(Delegate theDelegate, object[] eventArguments, RemoveTargetDelegate removeDelegate)
		{
			myDelegate = theDelegate;
			this.eventArguments = eventArguments;
			this.removeDelegate = removeDelegate;
		}


		/// <summary>
		/// Send
		/// </summary>
		public void Send()
		{
			if( myDelegate != null )
			{
				// Invoking each invocation-list entry separately means one failing subscriber is
				// logged, and possibly removed, while the rest still receive the event.
				Delegate[] delegateArray = myDelegate.GetInvocationList();
				foreach(Delegate del in delegateArray)
				{
					try
					{
						del.DynamicInvoke(eventArguments);
					}
					catch(Exception e)
					{
						if(LogEvent.internalEvent.IsOn)
							Log.LogWarning(LogEvent.internalEvent, "Exception occurred during invocation of the delegate of event : " + e.Message, e);

						if(e is SocketException || e is RemotingException)
						{
							RemoveDelegate(this, del);
						}
						else if(e is TargetInvocationException)
						{
							// DynamicInvoke wraps exceptions thrown by the target in
							// TargetInvocationException, so the inner exception decides whether
							// the target counts as unreachable; other failures are only logged.
							Exception innerException = e.InnerException;
							if(innerException != null && (innerException is SocketException || innerException is RemotingException))
							{
								RemoveDelegate(this, del);
							}
						}
					}
				}
			}
		}

		private void RemoveDelegate(PostedEvent obj, Delegate target)
		{
			if(removeDelegate != null)
			{
				try
				{
					if(LogEvent.internalEvent.IsOn)
						Log.LogInfo(LogEvent.internalEvent, "Removing the delegate of event.");

					// Exceptions from the callback are logged and swallowed, so Send continues
					// with the next subscriber; obj is a copy of this struct.
					removeDelegate(obj, target);
				}
				catch(Exception ex)
				{
					Log.LogWarning(LogEvent.internalEvent, "Exception occurred during removal of the delegate of event.", ex);
				}
			}
		}
	}
}
