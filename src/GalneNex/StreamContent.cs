/*
 * Turns a stream into a request body by reading it completely into Content while the object is
 * built. The default content type is form-urlencoded and the default read buffer is 32 KB.
 */
using System;
using System.IO;

namespace GalneNex
{
    public class StreamContent : HttpContent
    {
        int BufferSize;

        public StreamContent(Stream content)
            : this(content, "application/x-www-form-urlencoded", 32*1024)
        {

        }

        public StreamContent(Stream content, string contentType, int bufferSize = 32 * 1024)
        {
            if (content == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (string.IsNullOrEmpty(contentType))
            {
                throw new ArgumentNullException("contentType");
            }
            // Must be set before ReadToEnd, which sizes its first buffer from it.
            BufferSize = bufferSize;
            Content = ReadToEnd(content);
            this.ContentType = contentType;
        }

        private byte[] ReadToEnd(Stream stream)
        {
            long originalPosition = 0;
            // A seekable stream is read from its start, and the finally block puts it back at its
            // earlier position even if reading throws. A non-seekable stream is read from wherever
            // it currently is.
            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                byte[] readBuffer = new byte[BufferSize];

                int totalBytesRead = 0;
                int bytesRead;

                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    // A full buffer may already hold the whole stream, so one byte is probed
                    // first, and the buffer is doubled only if that byte exists. For a 40000-byte
                    // stream and a 32768-byte buffer, the probe succeeds, the buffer grows to
                    // 65536, the total becomes 32769, and then the last 7231 bytes are read.
                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[readBuffer.Length * 2];
                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                byte[] buffer = readBuffer;
                // Trims the result to the bytes read, which is 40000 of 65536 above. A stream of
                // exactly the buffer size is returned without copying.
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }
            }
        }
    }
}
