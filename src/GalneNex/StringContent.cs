/*
 * Builds a form body either from a given string or byte array, or from name/value pairs joined as
 * name=value with '&'. Each indexer set or AddParam call appends a pair and regenerates Content as
 * the UTF-8 bytes of ToString, which replaces any body given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GalneNex
{
    public class StringContent : HttpContent
    {
        /// <summary>
        /// Chooses whether ToString URL-encodes each name and value.
        /// </summary>
        bool _encode = false;

        /// <summary>
        /// Starts with an empty body, so ContentLength is 0 until a pair is added.
        /// </summary>
        public StringContent()
            : this("", false)
        {

        }

        public StringContent(string content, bool encode)
            : this(content, "application/x-www-form-urlencoded", encode)
        {

        }

        public StringContent(byte[] content, bool encode)
            : this(content, "application/x-www-form-urlencoded", encode)
        {

        }

        public StringContent(string content, string contentType, bool encode)
        {
            Content = Encoding.UTF8.GetBytes(content);
            ContentType = contentType;
            _encode = encode;
        }

        public StringContent(byte[] content, string contentType, bool encode)
        {
            Content = content;
            ContentType = contentType;
            _encode = encode;
        }

        /// <summary>
        /// The indexer is set-only and appends, so setting the same name twice adds two pairs
        /// instead of replacing one. A null value is stored as an empty string.
        /// </summary>
        public object this[string name]
        {
            set
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException("name");
                }
                string val = (value != null ? value.ToString() : null) ?? string.Empty;
                this.Add(new KeyValuePair<string, object>(name, val));
                this.Content = Encoding.UTF8.GetBytes(this.ToString());
            }
        }

        public void AddParam(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            // Unlike the indexer, a null value is not turned into an empty string here, and
            // calling ToString on it throws.
            this.Add(new KeyValuePair<string, object>(name, value.ToString()));
            this.Content = Encoding.UTF8.GetBytes(this.ToString());
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in this)
            {
                // Pairs with an empty key are skipped. Unencoded, ("a","1") and ("b","x y") give
                // a=1&b=x y. When _encode is set, both names and values pass through
                // Utils.UrlEncode.
                if (!string.IsNullOrEmpty(kv.Key))
                {
                    sb.Append(_encode ? Utils.UrlEncode(kv.Key) : kv.Key);
                    sb.Append('=');
                    sb.Append(_encode ? Utils.UrlEncode(kv.Value.ToString()) : kv.Value);
                    sb.Append('&');
                }
            }
            if (sb.Length != 0)
            {
                // Drops the trailing '&'. With no pairs, the result is an empty string.
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
    }
}
