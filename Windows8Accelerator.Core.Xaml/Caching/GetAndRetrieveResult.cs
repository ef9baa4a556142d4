using System.Threading.Tasks;

namespace Windows8Accelerator.Core.Xaml.Caching
{
	/// <summary>
	/// The cached value and the freshly retrieved one, each available as soon as its task ends.
	/// </summary>
	public class GetAndRetrieveResult<T>
	{
		public Task<CachedObject<T>> CachedObjectTask { get; set; }

		public Task<CachedObject<T>> RetrievedObjectTask { get; set; }
	}
}
