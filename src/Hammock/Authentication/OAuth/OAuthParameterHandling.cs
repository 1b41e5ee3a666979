/*
 * Serializable choice of where OAuth parameters go, fixed at 0 and 1.
 */
namespace Hammock.Authentication.OAuth
{
	[System.Serializable]
	public enum OAuthParameterHandling
	{
		HttpAuthorizationHeader = 0,
        UrlOrPostParameters = 1,
	}
}
