/*
 * Serializable OAuth request kinds, numbered explicitly from 0 to 3.
 */
namespace Hammock.Authentication.OAuth
{
	[System.Serializable]
	public enum OAuthType 
	{
		RequestToken = 0,
        AccessToken = 1,
        ProtectedResource = 2,
        ClientAuthentication = 3,
	}
}
