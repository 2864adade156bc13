using System;
using System.Collections;

using Zentevik.EvvaVex.Private.Base.Utilities;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Utilities.Base;


namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Provides methods and functionality to support the creation and comparison
	/// of memory repository definition between the client (media service) and the server (RDAM)
	/// </summary>
	public static class MemoryRepositoryUtil
	{
		/// <summary>
		/// Fabricates a MemoryRepositoryDefinition object. 
		/// </summary>
		/// <returns>a MemoryRepositoryDefintion object</returns>
		public static IRepositoryDefinition CreateRepositoryDefinition()
		{	
			// get the remote factory
			IBroker remoteBroker = BrokerUtilities.GetBroker("DEFAULT");
			// No definition is built here. The method returns the first definition from the remote
			// factory that IsMemoryRepository accepts, or null when the list is null or nothing
			// matches.
			IRepositoryClientFactory factory = (IRepositoryClientFactory) remoteBroker.CreateInstance("IRepositoryClientFactory");
			IList defList = factory.RepositoryDefinitions();
			if(defList == null)
			{
				return null;
			}
			foreach(IRepositoryDefinition definition in defList)
			{
				// Null entries in the list are skipped.
				if(definition != null && MemoryRepositoryUtil.IsMemoryRepository(definition))
				{
					return definition;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Method to determine if the definition is a memory repository
		/// </summary>
		/// <param name="repositoryDefinition">A repository definition instance that needs to be checked
		/// to see if it is a memory reopsitory returned from the remote factory at media</param>
		/// <returns>true if the definition is a memory repository otherwise false</returns>
		public static bool IsMemoryRepository(IRepositoryDefinition repositoryDefinition)
		{
			// The RepositoryID comparison is exact and case-sensitive.
			return (repositoryDefinition != null && repositoryDefinition.RepositoryID != null && repositoryDefinition.RepositoryID.Equals("MemoryRepository"));
		}
	}
}
