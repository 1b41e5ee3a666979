/*
 * Serializable OAuth signature methods, numbered explicitly from 0 to 2.
 */
namespace Hammock.Authentication.OAuth
{
	[System.Serializable]
	public enum OAuthSignatureMethod 
	{
		HmacSha1 = 0,
		PlainText = 1,
		RsaSha1 = 2,
	}
}
