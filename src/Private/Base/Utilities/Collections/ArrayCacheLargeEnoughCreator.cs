using System;
using System.Collections.Generic;
using System.Reflection;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// Creator for large enough array Cache's by type.
	/// 
	/// This class purpose is to reduce the number of static creators in the system,
	/// When a new type is used in the system it is automatically added. It also provides
	/// some caching so that it isn't necessary to build a new correct type every time an ArrayCache is requested.
	///
	/// Example:
	///
	///	IArrayCache cache = ArrayCacheLargeEnoughCreator.GetCacheForType(typeof(byte));
	///	byte[] array = (byte[])cache.Alloc(100));
	///	cache.Free(array);
	///
	/// This helper class is designed for when you don't know a type at compile time.
	/// For example while wrapping a Java PresentationState.
	/// </summary>
	public static class ArrayCacheLargeEnoughCreator
	{
		/// <summary>
		/// Used for storing known array cache types, When a type isn't previously known
		/// it is constructed out of the basic ArrayCacheLargeEnough by reflection.
		/// </summary>
		private static Dictionary<Type, IArrayCache> caches = new Dictionary<Type, IArrayCache>(11);
		
		
		/// <summary>
		/// Gets an array cache for the indicated type
		/// </summary>
		public static IArrayCache GetCacheForType(Type type)
		{
			// The cache is memoized per type under the lock, so reflection runs only the first
			// time a type is requested. Later calls return the same singleton as
			// ArrayCacheLargeEnough<T>.Cache.
			IArrayCache cache;
			lock (caches)
			{
				if (!caches.TryGetValue(type, out cache))
				{
					// byte only supplies the open generic definition, which is then closed over
					// the requested type.
					Type genericCacheType = typeof(ArrayCacheLargeEnough<byte>);
					genericCacheType = genericCacheType.GetGenericTypeDefinition();
					genericCacheType = genericCacheType.MakeGenericType(new System.Type[] { type });

					PropertyInfo pi
						= genericCacheType.GetProperty("Cache", BindingFlags.Static|BindingFlags.Public);
					// Cache is a static property, so no instance is passed.
					cache = (IArrayCache)pi.GetValue(null, null);
					caches[type] = cache;
				}
			}
			return cache;
		}
	}
}
