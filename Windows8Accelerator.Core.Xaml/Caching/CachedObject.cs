/*
 * Holds cached values: an untyped entry with its cache date, and a generic entry that records
 * where its value came from, built by casting an untyped entry or by wrapping an exception.
 */
using System;

namespace Windows8Accelerator.Core.Xaml.Caching
{
    public class CachedObject
    {
        public object Object { get; set; }

        public DateTime CacheDate { get; set; }
    }
    
    public class CachedObject<T>
    {
        public CachedObject(ObjectOrigin origin)
        {
            Origin = origin;
        }

        public CachedObject(CachedObject cachedObject, ObjectOrigin origin)
            : this(origin)
        {
            CacheDate = cachedObject.CacheDate;
            // Throws InvalidCastException when the stored object is not a T.
            Object = (T) cachedObject.Object;
        }

        /// <summary>
        /// Object and CacheDate keep their default values on this path.
        /// </summary>
        public CachedObject(Exception exception)
        {
            Exception = exception;
            Origin = ObjectOrigin.Error;
        }

        public Exception Exception { get; set; }
        
        public ObjectOrigin Origin { get; private set; }
        
        public DateTime CacheDate { get; private set; }
        
        public T Object { get; private set; }
    }
}
