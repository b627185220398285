/*
 * Tests how the request body classes turn their input into bytes. StreamContent copies a stream,
 * StringContent joins name-value pairs into a form string, and MultipartContent lays out form-data
 * parts around a boundary. Content is read only after all parameters are added.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GalneNex;
using Xunit;

namespace Security.Tests
{
    public class HttpContentTests
    {
        [Fact]
        public void StreamContent_ReadsSeekableStreamFromStartAndRestoresPosition()
        {
            MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes("0123456789"));
            // Starting mid-stream shows that the copy still begins at offset 0 and that the
            // position is put back to 3 afterwards.
            stream.Position = 3;

            StreamContent content = new StreamContent(stream);

            Assert.Equal("0123456789", Encoding.ASCII.GetString(content.Content));
            Assert.Equal(3, stream.Position);
        }

        [Fact]
        public void StreamContent_ReadsStreamLongerThanBuffer()
        {
            byte[] data = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();

            // An 8-byte buffer needs 13 reads for 100 bytes (12 full reads and one of 4), so the
            // copy must keep reading until the stream ends.
            StreamContent content = new StreamContent(new MemoryStream(data), "application/octet-stream", 8);

            Assert.Equal(data, content.Content);
            Assert.Equal(100, content.ContentLength);
        }

        [Fact]
        public void StringContent_JoinsPairsInOrder()
        {
            StringContent content = new StringContent();
            content["a"] = 1;
            content["b"] = null;
            // The indexer and AddParam both append, so the repeated name a gives two pairs; null
            // becomes an empty value, and order is kept.
            content.AddParam("a", 2);

            Assert.Equal("a=1&b=&a=2", content.ToString());
            Assert.Equal("a=1&b=&a=2", Encoding.UTF8.GetString(content.Content));
            // ContentLength counts the 10 UTF-8 bytes of a=1&b=&a=2.
            Assert.Equal(10, content.ContentLength);
        }

        [Fact]
        public void StringContent_EncodeFlagChoosesWhetherEachNameAndValueIsUrlEncoded()
        {
            StringContent encoded = new StringContent("", true);
            encoded["q"] = "a b&c";
            encoded["r s"] = "=";
            StringContent plain = new StringContent("", false);
            plain["q"] = "a%20b+c";

            // With encoding on, spaces in names and values become +, and & and = become %26 and
            // %3D; with it off, the text is used as given.
            Assert.Equal("q=a+b%26c&r+s=%3D", encoded.ToString());
            Assert.Equal("q=a%20b+c", plain.ToString());
        }

        [Fact]
        public void MultipartContent_LaysOutFieldsAndFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("n") + ".bin");
            byte[] file = { 0xFF, 0x00, 0x80 };
            File.WriteAllBytes(path, file);
            try
            {
                MultipartContent content = new MultipartContent("BND");
                content.AddParam("field", "v\u00e4lue");
                content.AddParam("upload", path, "application/octet-stream");

                // Each part starts with --BND and a Content-Disposition header, and the file part
                // adds its file name and Content-Type. The raw file bytes follow unchanged, and
                // the body ends with --BND--.
                byte[] expected = Encoding.UTF8.GetBytes("--BND\r\nContent-Disposition: form-data; name=\"field\"\r\n\r\nv\u00e4lue\r\n--BND"
                    + "\r\nContent-Disposition: form-data; name=\"upload\"; filename=\"" + Path.GetFileName(path) + "\"\r\n"
                    + "Content-Type: application/octet-stream\r\n\r\n").Concat(file).Concat(Encoding.UTF8.GetBytes("\r\n--BND--")).ToArray();
                Assert.Equal("multipart/form-data; boundary=BND", content.ContentType);
                Assert.Equal(expected, content.Content);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MultipartContent_RefusesEmptyNameAndMissingFile()
        {
            MultipartContent content = new MultipartContent("BND");

            Assert.Throws<ArgumentException>(() => content.AddParam("", "value"));
            // The file overload refuses an empty name with ArgumentNullException rather than
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => content.AddParam("", "x.txt", "text/plain"));
            Assert.Throws<ArgumentException>(() => content.AddParam("upload", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("n")), "text/plain"));
            // None of the refused calls left a part behind.
            Assert.Empty(content);
        }
    }
}
