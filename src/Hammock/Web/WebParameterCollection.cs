using System;
using System.Collections.Generic;

namespace Hammock.Web
{
    /// <summary>
    /// Name/value pairs in the order they were added; a name may occur more than once.
    /// </summary>
    [Serializable]
    public class WebParameterCollection : List<KeyValuePair<string, string>>
    {
        public void Add(string name, string value)
        {
            Add(new KeyValuePair<string, string>(name, value));
        }
    }
}
