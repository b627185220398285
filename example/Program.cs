/*
 * Demonstrates the library's body and proxy types. It builds a parameter body, then a multipart
 * body with a text field and a temporary file part, and then parses a SOCKS5 proxy from one
 * colon-separated string. For each body it prints the content type, the byte length and the bytes
 * read back as UTF-8.
 */
using System;
using System.IO;
using System.Text;
using GalneNex;

namespace Example
{
    /// <summary>
    /// Builds a form body, a multipart body with a file and a proxy setting, and prints them.
    /// </summary>
    class Program
    {
        static void Main()
        {
            StringContent form = new StringContent();
            form["user"] = "alice";
            form.AddParam("lang", "en");
            Print("Form body", form);

            string path = Path.Combine(Path.GetTempPath(), "example-upload.txt");
            File.WriteAllText(path, "Hello from a file.");
            MultipartContent multipart = new MultipartContent("----example-boundary");
            multipart.AddParam("title", "report");
            multipart.AddParam("file", path, "text/plain");
            Print("Multipart body", multipart);
            // The file is removed only after Print has read the multipart bytes, so the part's
            // data is taken while the file still exists.
            File.Delete(path);

            ProxyClient proxy = ProxyClient.Parse(ProxyType.Socks5, "127.0.0.1:1080:user:password");
            Console.WriteLine("Proxy: {0} {1}:{2} as {3} ({4})", proxy.Type, proxy.Host, proxy.Port, proxy.UserName, proxy);
        }

        static void Print(string title, HttpContent content)
        {
            Console.WriteLine("{0}: {1}, {2} bytes", title, content.ContentType, content.ContentLength);
            Console.WriteLine(Encoding.UTF8.GetString(content.Content));
            Console.WriteLine();
        }
    }
}
