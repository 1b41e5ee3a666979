namespace Hammock
{
    public class RestResponse : RestResponseBase
    {
    }

    /// <summary>
    /// ContentEntity is not filled by the client; the caller sets it from Content.
    /// </summary>
    public class RestResponse<T> : RestResponseBase
    {
        public virtual T ContentEntity { get; set; }
    }
}
