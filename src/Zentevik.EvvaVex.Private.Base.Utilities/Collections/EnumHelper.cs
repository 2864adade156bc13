/*
 * Selects whether an enumeration walks a collection's keys or its values.
 */
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Exceptions.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	internal enum EnumeratorType 
	{
		Keys,
		Values
	}

}
