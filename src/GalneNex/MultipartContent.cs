using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GalneNex
{
    /// <summary>
    /// Multipart form body. Every AddParam rebuilds Content from the whole list, so Content always
    /// matches all fields added so far.
    /// </summary>
    public class MultipartContent : HttpContent
    {
        private string _boundary = string.Empty;

        /// <summary>
        /// The boundary is the current clock ticks in hex. Instances created within the same tick
        /// get the same boundary.
        /// </summary>
        public MultipartContent()
            : this(string.Format("----------------------------{0}", DateTime.Now.Ticks.ToString("x")))
        {
        }

        public MultipartContent(string boundary)
        {
            _boundary = boundary;
            // The header carries the boundary exactly as given. ToString writes it after two dashes
            // before the first part and after each part, and closes the body with two more dashes.
            ContentType = "multipart/form-data; boundary=" + _boundary;
        }

        /// <summary>
        /// The value is written through its ToString. A null value gives an empty part body.
        /// </summary>
        public void AddParam(string name, object value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("name");
            }
            this.Add(new KeyValuePair<string, object>(name, value));
            // Every call re-encodes the whole body, so adding n fields costs n full rebuilds.
            this.Content = Encoding.Latin1.GetBytes(this.ToString());
        }

        /// <summary>
        /// The file is read at once. Changes made to it on disk afterwards do not reach the body. A
        /// missing file throws before anything is added.
        /// </summary>
        public void AddParam(string name, string fileName, string contentType)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("fileName");
            }
            if (!File.Exists(fileName))
            {
                throw new ArgumentException("file");
            }
            FileContent fileItem = this.PathToFileContent(fileName, contentType);
            this.Add(new KeyValuePair<string, object>(name, fileItem));
            this.Content = Encoding.Latin1.GetBytes(this.ToString());
        }

        private FileContent PathToFileContent(string path, string contentType)
        {
            FileContent info = new FileContent();
            FileInfo file = new FileInfo(path);
            // Only the file name, without its directory, goes into the filename attribute.
            info.FileName = file.Name;
            info.Content = File.ReadAllBytes(file.FullName);
            info.ContentType = contentType;
            return info;
        }

        /// <summary>
        /// Layout: two dashes and the boundary, then for each named entry CRLF, headers, a blank
        /// line, the value, CRLF, two dashes and the boundary; two dashes close the body. Entries
        /// with an empty key are skipped. Each character is one byte of the body: text as UTF-8,
        /// file contents as they are.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("--" + _boundary);
            foreach (KeyValuePair<string, object> kv in this)
            {
                if (!string.IsNullOrEmpty(kv.Key))
                {
                    if (kv.Value is FileContent)
                    {
                        FileContent value = (FileContent)kv.Value;
                        sb.Append("\r\n");
                        sb.Append(ToByteString("Content-Disposition: form-data; name=\"" + kv.Key + "\"; filename=\"" + value.FileName + "\""));
                        sb.Append("\r\n");
                        sb.Append("Content-Type: " + value.ContentType);
                        sb.Append("\r\n");
                        sb.Append("\r\n");
                        sb.Append(Encoding.Latin1.GetString(value.Content));
                        sb.Append("\r\n");
                        sb.Append("--" + _boundary);
                    }
                    else
                    {
                        sb.Append("\r\n");
                        sb.Append(ToByteString("Content-Disposition: form-data; name=\"" + kv.Key + "\""));
                        sb.Append("\r\n");
                        sb.Append("\r\n");
                        sb.Append(ToByteString(Convert.ToString(kv.Value)));
                        sb.Append("\r\n");
                        sb.Append("--" + _boundary);
                    }
                }
            }
            sb.Append("--");
            return sb.ToString();
        }

        private static string ToByteString(string text)
        {
            return Encoding.Latin1.GetString(Encoding.UTF8.GetBytes(text));
        }

    }
}
