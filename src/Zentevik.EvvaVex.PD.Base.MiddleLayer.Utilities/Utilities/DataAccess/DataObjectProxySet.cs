/*
 * Keeps a set of DataObjectProxy wrappers, one per IDataObject, using SetBase's flow: Match finds
 * an existing member, CreateMember wraps a new object and subscribes the handler, Added then
 * passes the new proxy to that handler, and Removed unbinds the proxy and unsubscribes it.
 */
using System;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	internal class DataObjectProxySet : SetBase
	{
		internal DataObjectProxySet(DataObjectProxyEventHandler handler)
		{
			this.handler = handler;
		}

		protected override void Added(object o)
		{
			DataObjectProxy p = o as DataObjectProxy;
		
			if( handler != null )
				handler(p);		
		}
	
		protected override void Removed(object o)
		{
			DataObjectProxy p = o as DataObjectProxy;
			p.Source = null;
			
			if( handler != null )
				p.AttributeChangedEvent -= handler;
		}
		
		/// <summary>
		/// A new item matches either the proxy itself or the data object it wraps.
		/// </summary>
		protected override bool Match(object member, object newone)
		{
			DataObjectProxy q = member as DataObjectProxy;
			
			return q == newone || q.Source == newone;
		}

		protected override object CreateMember(object newone)
		{
			// Null is let through; any other non-IDataObject item throws.
			if (newone != null && !(newone is IDataObject))
				throw new ArgumentException();
				
			DataObjectProxy p = CreateProxy(newone as IDataObject);
			
			if( handler != null )
				p.AttributeChangedEvent += handler;
			
			return p;
		}
		
		protected virtual DataObjectProxy CreateProxy(IDataObject newone)
		{
			return new DataObjectProxy(newone);
		}
		
		private DataObjectProxyEventHandler handler = null;
	}
}
