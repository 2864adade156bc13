/*
 * Contract for an asynchronously controlled component: the lifecycle methods take a plain object
 * so the state classes can pass them as WaitCallback delegates to the thread pool.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Asynchronous
	{
	/// <summary>
	/// Base class for the asynchronous component control implementation.
	/// </summary>
	public abstract class ComponentControlImpl
	{
		protected StateManager	stateMgr = null;

        public abstract string ComponentName{ get; }
		public StateManager StateMgr
		{
			get{return stateMgr;}
			set{stateMgr = value;}
		}

		public abstract void	Initialize(object dataObj);
		public abstract void	Activate(object dataObj);
		public abstract void	Deactivate(object dataObj);
		public abstract void	Shutdown(object dataObj);
	}
}
