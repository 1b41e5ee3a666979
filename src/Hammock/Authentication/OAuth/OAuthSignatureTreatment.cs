/*
 * Serializable choice of escaped (0) or unescaped (1) OAuth signature.
 */
namespace Hammock.Authentication.OAuth
{
	[System.Serializable]
	public enum OAuthSignatureTreatment
	{
		Escaped = 0,
		Unescaped = 1,
	}
}
