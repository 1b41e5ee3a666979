namespace Hammock.Web
{
    /// <summary>
    /// Marks an object that describes a query; it is handed through to the WebQuery as it is.
    /// </summary>
    public interface IWebQueryInfo
    {
    }
}
