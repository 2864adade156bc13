/*
 * Keeps a cancel flag and a completion flag for a task as plain fields without locking. Cancelled
 * can be set and cleared, while SetCompleted only ever sets completion to true.
 */
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
  public abstract class AbstractTaskData : ITaskData
  {
    protected internal bool cancelled;
    protected internal bool completed;

    public virtual bool Cancelled
    {
      get { return cancelled; }
      set { cancelled = value; }
    }

    public virtual void SetCompleted()
    {
      completed = true;
    }

    public virtual bool IsCompleted()
    {
      return completed;
    }
  }
}
