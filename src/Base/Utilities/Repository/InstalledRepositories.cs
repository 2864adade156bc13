/*
 * Finds which configured repositories are actually installed on their SQL servers.
 * GetInstalledRepositories reads the names of all relational and server-web repository definitions
 * from configuration and groups them by SQL server name in the static serverToRepID table. It then
 * calls ReturnInstalledReps once per server, which queries the ServerSettings database's
 * ServerConfigInfo table for the grouped IDs. The IDs found on every server are concatenated and
 * returned. ReturnInstalledReps reads only that table, so calling it directly depends on an
 * earlier GetInstalledRepositories having filled it. Both methods log failures and rethrow them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Runtime.CompilerServices;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Public.Types.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Repository
{
	/// <summary>
	/// This class provides access to installed repositories on a machine
	/// also used for creating a Hash Table 
	/// </summary>
	public class InstalledRepositories
	{
		/// <summary>
		/// InstalledRepositories() 
		/// </summary>
		public InstalledRepositories()
		{
			
		}
		/// <summary>
		/// GetInstalledRepositories(), returns the IDs of the installed repositories
		/// </summary>
		/// <returns></returns>
		public static IList GetInstalledRepositories()
		{
			// Holds the IDs confirmed by the servers; it is returned empty if no definition yields
			// a server name.
			ArrayList installedRepositories = new ArrayList();
			try
			{
				// The table is static and is rebuilt on every call, so servers and IDs from an
				// earlier pass do not carry over into this one.
				serverToRepID.Clear();
				ConfigurationAccessLayer configAccessLayer = Factory.ConfigurationAccessLayer;

				ArrayList VersionDbRepNames = new ArrayList();

				// The two type constants below select the definitions; either list may be null and
				// is then skipped.
				IList relationalDbRepArr = configAccessLayer.GetRepositoryDefsOfType (relationalDbType);
				IList dbRepArr = configAccessLayer.GetRepositoryDefsOfType (webServerDbType);

				// for relational repositories
				if (relationalDbRepArr != null)
				{
					// deal with the non version rep for relational db
					for (int i = 0; i < relationalDbRepArr.Count; i++)
					{
						// collect all version server rep's name
						string dbRepName = DAIUtil.GetStringValue ((IDataObject) relationalDbRepArr[i], DataAccessDictionary.RepositoryName);

						// Names that are null or empty are dropped, so such definitions are never
						// looked up or queried.
						if ((dbRepName != null) && (dbRepName.Length > 0))
						{
							VersionDbRepNames.Add (dbRepName);
						}
					}
				}

				// for web server repositories
				if (dbRepArr != null)
				{
					// deal with the non version rep for relational db
					for (int i = 0; i < dbRepArr.Count; i++)
					{
						// collect all version server rep's name
						string dbRepName = DAIUtil.GetStringValue ((IDataObject) dbRepArr[i], DataAccessDictionary.RepositoryName);

						if ((dbRepName != null) && (dbRepName.Length > 0))
						{
							VersionDbRepNames.Add (dbRepName);
						}
					}
				}

				if (VersionDbRepNames.Count > 0)
				{
					foreach(string RepositoryID in VersionDbRepNames) 
					{
						// get each repository config info
						IDataObject repositoryDef = configAccessLayer.GetRepositoryDefinition (RepositoryID);
						string[] serverName;
				
						if (repositoryDef != null)
						{
							// put the server name and repositoryID into the hastable
							serverName = ((IDataObjectReadAccess)repositoryDef).GetString(DataAccessDictionary.RepositorySQLServerName);
							// Definitions without a server name are left out; only the first
							// element of the returned array is used as the grouping key.
							if (serverName != null)
							{
								ArrayList Ids;
								// Groups IDs per server: repositories A and B on S1 and C on S2
								// give S1:[A,B] and S2:[C], and so two queries later.
								if  (serverToRepID.Contains(serverName[0]))
								{
									Ids = serverToRepID[serverName[0]] as ArrayList;
									Ids.Add(RepositoryID);
								}
								else
								{
									Ids = new ArrayList();
									Ids.Add(RepositoryID);
									serverToRepID.Add(serverName[0],Ids);
								}
							}				
						}
					}
				}
				System.Collections.IEnumerator myEnumerator = serverToRepID.Keys.GetEnumerator();

				while (myEnumerator.MoveNext()) 
				{
					// Opens one connection per server key and appends whatever that server
					// confirms.
					IList repositoryIds = ReturnInstalledReps(myEnumerator.Current.ToString());
					
					installedRepositories.AddRange(repositoryIds);
				}
			}
			catch (Exception Ex)
			{
				Utilities.Logging.Log.LogFatalError(LogEvent.assertException,"Error in getting installed repositories",Ex);
				// The bare throw keeps the original stack trace after logging.
				throw;
			}

			return installedRepositories;
		}


		/// <summary>
		/// Hash Table containing server names and for each a list of repositoryIDs
		/// </summary>
		static Hashtable serverToRepID = new Hashtable();
		/// <summary>
		/// Returns the IDs from serverToRepID[serverName] that have a row in ServerConfigInfo on
		/// that server, as strings.
		/// </summary>
		public static IList ReturnInstalledReps(string serverName)
		{	
			SqlConnection repositoryConnection = null;
			SqlDataReader  repositoryDataReader = null;
			
			string repositoryIds=null;
			ArrayList record = new ArrayList();			
			ArrayList repIdList;
			string  repIds=null;
			try
			{								
				repIdList = serverToRepID[serverName] as ArrayList;
				for (int i=0;i<repIdList.Count;i++)
				{
					// Builds one placeholder per ID with no trailing comma: three IDs give
					// "@repId0, @repId1, @repId2".
					if (i !=repIdList.Count-1)
						repIds +="@repId"+i+", ";
					else
						repIds +="@repId"+i;
				}
				// Uses Windows integrated authentication, pooling is off so each call opens a new
				// physical connection, and the connect timeout is connectionTimeOut seconds.
				string repConnString = "server=" + serverName + ";Initial catalog =ServerSettings;Integrated Security=SSPI;Pooling = false;Connection Timeout = " + connectionTimeOut;

				// Open a repository connection
				string ReQuery = " select RepositoryID from " +
									"ServerConfigInfo " +
									" Where RepositoryID in ( " + repIds + " )";

				repositoryConnection = new SqlConnection(repConnString);
				SqlCommand dbCommandReader = new SqlCommand(ReQuery, repositoryConnection);
				for (int i=0;i<repIdList.Count;i++)
				{
					// Values are bound in the same index order as the placeholders, so @repIdN
					// carries repIdList[N].
					dbCommandReader.Parameters.AddWithValue("@repId"+i, repIdList[i]);
				}
				repositoryConnection.Open();
				repositoryDataReader = dbCommandReader.ExecuteReader();
				while (repositoryDataReader.Read())
				{
					// NULL IDs in the result are skipped; the others are stored as their string
					// form.
					if (!repositoryDataReader.IsDBNull(0))
					{
						repositoryIds=repositoryDataReader[0].ToString();				
						if (repositoryIds !=null)
						{
						record.Add(repositoryIds);
						}
					}
				}		
		
				
			}
			catch (Exception Ex)
			{
				Utilities.Logging.Log.LogFatalError(LogEvent.assertException,"Error in checking repository existence",Ex);
				throw;
			}
			finally
			{
				// Runs on success and failure alike and closes the reader before its connection.
				if (repositoryDataReader != null)
				{
					repositoryDataReader.Close();
				}

				if (repositoryConnection != null)
				{
					repositoryConnection.Close();
				}
			}
			return record;
		}

		/// <summary>
		/// Type names passed to GetRepositoryDefsOfType to select the definitions that are checked.
		/// </summary>
		public const string relationalDbType = "RelationalDBRepository";
		public const string webServerDbType = "ServerWebDBRepository";
		public const string serverDbName = "ServerSettings";
		public const int connectionTimeOut=10;
	}
}
