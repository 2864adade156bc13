/*
 * Derives CD and DVD read and write permissions from a list of supported-media data objects,
 * reading each object's media type, read flag and write flag as strings through DAIUtil.
 */
using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Static class that provides some utility methods for Media Service
	/// </summary>
	public static class MediaUtil
	{
		/// <summary>
		/// Find reading and writing to CD/DVD ISO files is allowed in the CD/DVD file system
		/// </summary>
		/// <param name="supportedMedia"></param>
		/// <param name="cdReadAllowed"></param>
		/// <param name="cdWriteAllowed"></param>
		/// <param name="dvdReadAllowed"></param>
		/// <param name="dvdWriteAllowed"></param>
		public static void FindReadWriteAllowed(IDataObject[] supportedMedia, out bool cdReadAllowed, out bool cdWriteAllowed, out bool dvdReadAllowed, out bool dvdWriteAllowed)
		{
			// All four results start false, so a null or empty list reports nothing allowed.
			cdReadAllowed = false;
			cdWriteAllowed = false;
			dvdReadAllowed = false;
			dvdWriteAllowed = false;

			if ((supportedMedia != null) && (supportedMedia.Length > 0))
			{
				for (int i = 0; i < supportedMedia.Length; i++)
				{
					bool isCd = false;
					bool isDvd = false;
					// A missing read or write flag counts as allowed; only a present flag can
					// deny.
					bool isRead = true;
					bool isWrite = true;

					string supportedWrite = DAIUtil.GetStringValue(supportedMedia[i], 0x30011046u);
					string supportedRead = DAIUtil.GetStringValue(supportedMedia[i], 0x30011045u);
					string mediaType = DAIUtil.GetStringValue(supportedMedia[i], 0x30011044u);

					if (mediaType != null)
					{
						if (mediaType.Equals("CD", StringComparison.InvariantCultureIgnoreCase))
						{
							isCd = true;
						}
						if (mediaType.Equals("DVD", StringComparison.InvariantCultureIgnoreCase))
						{
							isDvd = true;
						}
					}

					// Any present value other than TRUE in any letter case, for example "yes",
					// denies.
					if (supportedRead != null)
					{
						isRead = false;
						if (supportedRead.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase))
						{
							isRead = true;
						}
					}

					if (supportedWrite != null)
					{
						isWrite = false;
						if (supportedWrite.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase))
						{
							isWrite = true;
						}
					}

					// An entry whose type is neither CD nor DVD changes nothing; when entries
					// share a type the last one wins, so CD write TRUE followed by CD write FALSE
					// leaves cdWriteAllowed false.
					if (isCd)
					{
						cdReadAllowed = isRead;
						cdWriteAllowed = isWrite;
					}
					if (isDvd)
					{
						dvdReadAllowed = isRead;
						dvdWriteAllowed = isWrite;
					}
				}
			}
		}
	}
}
