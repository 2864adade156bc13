/*
 * Shared helpers for the state managers: builds the component control result data object and
 * exposes the resource manager that supplies the localized failure messages.
 */
#region Using directives
using System;
using System.Reflection;
using System.Resources;

using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager
{
	/// <summary>
	/// Helpers for component control results and resources.
	/// </summary>
	public class CCUtil
	{
		/// <summary>
		/// Attribute identifiers in the result object for the completion flag, the message and the
		/// source component.
		/// </summary>
		private const UInt32 CompCntrlResultCompletionIndicator = 0x40015001;
		private const UInt32 CompCntrlResultMessage = 0x40015002;
		private const UInt32 CompCntrlResultSource = 0x40015003;

		private static ResourceManager localRM = new ResourceManager("Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.CCStateManager", Assembly.GetExecutingAssembly());

	    /// <summary>
	    /// The succeeded flag is set on every result, while message and source are written only
	    /// when not null; the state classes pass 0 for refused transitions.
	    /// </summary>
	    public static IDataObject CreateCompCntrlResultDO(UInt16 succeeded, String desc, String name)
		{
			IDataObject cResultDO = DataItemsFactoryUtil.CreateDataObject("ComponentControlResult");

			DAIUtil.SetUInt16Value(cResultDO, CompCntrlResultCompletionIndicator, succeeded);
			if (desc != null)
				DAIUtil.SetStringValue(cResultDO, CompCntrlResultMessage, desc);
			if (name != null)
				DAIUtil.SetStringValue(cResultDO, CompCntrlResultSource, name);

			return cResultDO;
		}
		public static System.Resources.ResourceManager ResourceManager
		{
			get	{return localRM;}
		}


	}
}
