/*
 * Wraps any ICockpitInfoProvider in a MarshalByRefObject so that it can be handed across a
 * remoting boundary by reference. Every member passes straight through to the wrapped provider, so
 * results and exceptions come from that provider.
 * PublishedCockpitInfoProviders.GetAllRemoteProviders creates one wrapper for each published
 * provider.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
	public sealed class CockpitInfoProviderWrapper : MarshalByRefObject, ICockpitInfoProvider
	{
		private ICockpitInfoProvider innerObject;

		/// <summary>
		/// Initializes a new instance of the <see cref="CockpitInfoProviderWrapper"/> class.
		/// </summary>
		/// <param name="inner">The wrapped provider.</param>
		public CockpitInfoProviderWrapper(ICockpitInfoProvider inner)
		{
			innerObject = inner;
		}

		#region ILease Members

		/// <summary>
		/// Returning null gives the remoting proxy an infinite lease, so a remote caller that holds
		/// the wrapper is not disconnected when the default lease time runs out.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#endregion

		#region ICockpitInfoProvider Members

		public bool CanReset
		{
			get { return innerObject.CanReset; }
		}

		public bool HasDetails
		{
			get { return innerObject.HasDetails; }
		}

		public string Info(bool details)
		{
			return innerObject.Info(details);
		}

		public string LongName
		{
			get { return innerObject.LongName; }
		}

		public void Reset()
		{
			innerObject.Reset();
		}

		public string ShortName
		{
			get { return innerObject.ShortName; }
		}

		#endregion
	}
}
