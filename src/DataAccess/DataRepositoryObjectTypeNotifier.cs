/*
 * Routes created, updated and deleted notifications for an object type to at most one delegate per
 * kind. SetEventHandler picks the slot from an integer code (DataCreated, DataUpdated or
 * DataDeleted), and the constructor fills one slot that way. Each Data...OfObjectTypeEvent method
 * then forwards the object type and id array to its slot's delegate, or does nothing while that
 * slot is empty.
 */
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	public class DataRepositoryObjectTypeNotifier : IDataRepositoryObjectTypeNotify
	{
		#region Constructor(s)
		public DataRepositoryObjectTypeNotifier(int nType, DataRepositoryObjectTypeEventHandler eventHandler)
		{
			SetEventHandler(nType, eventHandler);
		}

		#endregion

		#region All the events to be fired

		public virtual void DataCreatedOfObjectTypeEvent(string objectType, string[] roidCltn)
		{
			if (dataCreatedEventHandler != null)
			{
				dataCreatedEventHandler(objectType, roidCltn);
			}
		}

		public void DataUpdatedOfObjectTypeEvent(string objectType, string[] roidCltn)
		{
			if (dataUpdatedEventHandler != null)
			{
				dataUpdatedEventHandler(objectType, roidCltn);
			}
		}

		public void DataDeletedOfObjectTypeEvent(string objectType, string[] roidCltn)
		{
			if (dataDeletedEventHandler != null)
			{
				dataDeletedEventHandler(objectType, roidCltn);
			}
		}
		#endregion

		/// <summary>
		/// Assigning replaces any delegate already in the slot; a code other than 0, 1 or 2 matches
		/// no case and is ignored without error.
		/// </summary>
		public void SetEventHandler(int nType, DataRepositoryObjectTypeEventHandler eventHandler)
		{
			switch (nType)
			{
				case DataRepositoryObjectTypeNotifier.DataCreated:
					dataCreatedEventHandler = eventHandler;
					break;
				case DataRepositoryObjectTypeNotifier.DataUpdated:
					dataUpdatedEventHandler = eventHandler;
					break;
				case DataRepositoryObjectTypeNotifier.DataDeleted:
					dataDeletedEventHandler = eventHandler;
					break;
			}
		}

		#region Variable declarations

		public const int DataCreated = 0;

		public const int DataUpdated = 1;

		public const int DataDeleted = 2;
		private DataRepositoryObjectTypeEventHandler dataCreatedEventHandler = null;
		private DataRepositoryObjectTypeEventHandler dataUpdatedEventHandler = null;
		private DataRepositoryObjectTypeEventHandler dataDeletedEventHandler = null;
		#endregion
	}
}
