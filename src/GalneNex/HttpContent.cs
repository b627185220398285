/*
 * Pairs a request body's raw bytes and content type with an ordered list of named values.
 */
using System.Collections.Generic;

namespace GalneNex
{
    public class HttpContent:List<KeyValuePair<string, object>>
    {
        public byte[] Content { get; set; }

        public string ContentType { get; set; }

        public long ContentLength
        {
            get { return Content.Length; }
        }
    }
}
