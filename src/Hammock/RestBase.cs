using System.Collections.Generic;
using Hammock.Authentication;
using Hammock.Web;

namespace Hammock
{
    /// <summary>
    /// What a client and a request share. The URL is Authority + VersionPath + Path, and Path may
    /// carry a query. A value set on the request wins over the client's.
    /// </summary>
    public abstract class RestBase
    {
        private readonly WebParameterCollection _parameters = new WebParameterCollection();
        private readonly List<HttpPostFile> _files = new List<HttpPostFile>();

        public virtual string Authority { get; set; }
        public virtual string VersionPath { get; set; }
        public virtual string Path { get; set; }
        public virtual WebMethod? Method { get; set; }
        public virtual IWebCredentials Credentials { get; set; }

        /// <summary>
        /// Form parameters of a POST, or query parameters of a GET.
        /// </summary>
        public virtual WebParameterCollection Parameters
        {
            get { return _parameters; }
        }

        internal List<HttpPostFile> Files
        {
            get { return _files; }
        }

        public virtual void AddParameter(string name, string value)
        {
            _parameters.Add(name, value);
        }

        /// <summary>
        /// Adds a file part; a request with files is sent as multipart/form-data.
        /// </summary>
        public virtual void AddFile(string name, string fileName, string filePath)
        {
            _files.Add(new HttpPostFile { Name = name, FileName = fileName, FilePath = filePath });
        }
    }

    internal class HttpPostFile
    {
        public string Name;
        public string FileName;
        public string FilePath;
    }
}
