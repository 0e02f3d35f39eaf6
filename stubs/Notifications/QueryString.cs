// Stands for Microsoft.QueryStringDotNET's QueryString, which no package registry serves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.QueryStringDotNET
{
    /// <summary>
    /// Name and value pairs written as name=value, joined by '&amp;', both escaped. A pair without
    /// a value is written as its name alone.
    /// </summary>
    public class QueryString : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> _pairs = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            _pairs.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// The value of the first pair with this name; null when there is none.
        /// </summary>
        public string this[string name]
        {
            get { return _pairs.FirstOrDefault(pair => pair.Key == name).Value; }
        }

        public static QueryString Parse(string text)
        {
            var queryString = new QueryString();
            foreach (var part in (text ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = part.IndexOf('=');
                queryString.Add(Uri.UnescapeDataString(equals < 0 ? part : part.Substring(0, equals)),
                    equals < 0 ? null : Uri.UnescapeDataString(part.Substring(equals + 1)));
            }
            return queryString;
        }

        public override string ToString()
        {
            return string.Join("&", _pairs.Select(pair => pair.Value == null
                ? Uri.EscapeDataString(pair.Key)
                : Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
