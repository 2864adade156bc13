/*
 * Contract for a synchronously controlled component: each lifecycle method runs on the caller's
 * thread and returns a result data object, which the state classes hand back unchanged.
 * ComponentName becomes the source on failure results.
 */
#region Using directives
using Zentevik.EvvaVex.Public.Interfaces.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Synchronous
	{
	/// <summary>
	/// Base class for the synchronous component control implementation.
	/// </summary>
	public abstract class ComponentControlImpl
	{
	    public abstract string ComponentName{ get; }
        public abstract IDataObject Initialize(IDataObject dataObj);
		public abstract IDataObject Activate(IDataObject dataObj);
		public abstract IDataObject Deactivate(IDataObject dataObj);
		public abstract IDataObject Shutdown(IDataObject dataObj);
	}
}
