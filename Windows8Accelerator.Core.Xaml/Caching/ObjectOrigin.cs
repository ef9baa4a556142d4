/*
 * Names where a cached object came from, or why none came.
 */
namespace Windows8Accelerator.Core.Xaml.Caching
{
	public enum ObjectOrigin
	{
		MemoryCache,
		FileCache,
		RetrievalFunction,
		NotFound,
		Error,
	}
}
