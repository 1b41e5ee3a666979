/*
 * Serializable expiration modes; the default value 0 means NoExpiration.
 */
namespace Hammock.Caching
{
	[System.Serializable]
	public enum CacheMode
	{
		NoExpiration = 0,
		AbsoluteExpiration = 1,
		SlidingExpiration = 2
	}
}
