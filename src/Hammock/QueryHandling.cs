/*
 * Serializable query handling; None is 0 and the default, AppendToParameters is 1.
 */
namespace Hammock
{
	[System.Serializable]
	public enum QueryHandling 
	{
		None = 0,
		AppendToParameters,
	}
}
