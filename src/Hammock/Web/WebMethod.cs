/*
 * Only GET and POST; the name in upper case is the HTTP verb.
 */
namespace Hammock.Web
{
    [System.Serializable]
    public enum WebMethod
    {
        Get = 0,
        Post = 1,
    }
}
