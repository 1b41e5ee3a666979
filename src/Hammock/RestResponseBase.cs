using System;
using System.Net;

namespace Hammock
{
    /// <summary>
    /// Content is the body as text, also that of an error answer; it is empty, never null, when
    /// no answer came, and InnerException then tells why.
    /// </summary>
    public abstract class RestResponseBase
    {
        protected RestResponseBase()
        {
            Content = "";
        }

        public virtual string Content { get; set; }
        public virtual HttpStatusCode StatusCode { get; set; }
        public virtual string StatusDescription { get; set; }
        public virtual Exception InnerException { get; set; }
        public virtual object ErrorContentEntity { get; set; }
    }
}
