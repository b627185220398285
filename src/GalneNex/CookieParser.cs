/*
 * Parses Set-Cookie header text into System.Net.Cookie objects, builds Cookie request headers from
 * a CookieCollection, and derives a default cookie path from a URI. ParseSetCookie first breaks
 * the header into attribute strings with SplitAttributes. That method does a plain split on ';'
 * when no quote appears, and otherwise walks the text with the nested Tokenizer so quoted values
 * keep their semicolons. SplitPair then cuts each piece at its first '=' and the result is applied
 * to the cookie, with ParsePorts and ParseExpires handling Port and Expires values. A parse
 * failure yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;


namespace GalneNex
{
    static class CookieParser
    {
        /// <summary>
        /// Cursor over a single string that reads unquoted runs up to a delimiter set, and
        /// double-quoted runs with backslash escapes; position only moves forward.
        /// </summary>
        private class Tokenizer
        {
            private readonly string text;

            private int position;

            /// <summary>
            /// Sentinel returned by Current and Read once the position is past the end, so callers
            /// compare against it instead of checking the length.
            /// </summary>
            public const char Eof = (char)0xFFFF;

            /// <summary>
            /// ValueDelimiters holds only ';', so a value may contain '='; NameDelimiters adds '='
            /// so a name stops at the equals sign.
            /// </summary>
            public static readonly char[] ValueDelimiters;
            public static readonly char[] NameDelimiters;

            public Tokenizer(string text)
            {
                this.text = text;
            }

            /// <summary>
            /// Peeks at the next character without advancing.
            /// </summary>
            public char Current
            {
                get
                {
                    if (position >= text.Length)
                    {
                        return Eof;
                    }
                    return text[position];
                }
            }

            public char Read()
            {
                if (position < text.Length)
                {
                    return text[position++];
                }
                return Eof;
            }

            public void SkipWhitespace()
            {
                while (position < text.Length)
                {
                    if (!IsWhitespace(text[position]))
                    {
                        break;
                    }
                    position++;
                }
            }

            /// <summary>
            /// Every character up to and including space counts as whitespace, control characters
            /// included, and so does DEL; any other character above space does not.
            /// </summary>
            private bool IsWhitespace(char c)
            {
                if (c > ' ')
                {
                    return c == '\u007F';
                }
                return true;
            }

            /// <summary>
            /// Unquoted tokens stop at a delimiter, which is left unread, and keep any whitespace
            /// before it. Quoted tokens also swallow trailing whitespace, so the caller sees the
            /// next delimiter or stray text directly. Returns empty at the end of text, and null
            /// only for an unclosed quote when throwIfUnclosed is false.
            /// </summary>
            public string ReadToken(char[] delimiters, bool keepQuotes, bool throwIfUnclosed)
            {
                SkipWhitespace();
                char current = Current;
                if (current != '"')
                {
                    if (current == Eof)
                    {
                        return string.Empty;
                    }
                    return ReadUntil(delimiters);
                }
                string result = ReadQuoted(keepQuotes, throwIfUnclosed);
                SkipWhitespace();
                return result;
            }

            public string ReadQuoted(bool keepQuotes, bool throwIfUnclosed)
            {
                char current = Current;
                if (current != '"')
                {
                    throw new InvalidOperationException("Not a quoted string.");
                }
                // With keepQuotes the opening quote is part of the result; otherwise the start is
                // just past it. Either way, position ends after the opening quote.
                int start = keepQuotes ? position++ : (++position);
                while (position < text.Length)
                {
                    // A backslash skips itself and the next character, so \" inside the string
                    // does not end it; escapes are not removed from the result.
                    if (text[position] == '\\')
                    {
                        position += 2;
                        continue;
                    }
                    if (text[position] == '"')
                    {
                        // For input "ab", keepQuotes gives the result with both quotes and
                        // otherwise gives ab; position ends after the closing quote in both cases.
                        if (keepQuotes)
                        {
                            ++position;
                            return text.Substring(start, position - start);
                        }
                        string result = text.Substring(start, position - start);
                        ++position;
                        return result;
                    }
                    position++;
                }
                if (throwIfUnclosed)
                {
                    throw new InvalidOperationException("Quoted string not finished.");
                }
                return null;
            }

            /// <summary>
            /// Leaves position on the delimiter found, or at the end of the text when none is
            /// found, in which case the rest of the text is returned.
            /// </summary>
            public string ReadUntil(char[] delimiters)
            {
                if (position > text.Length)
                {
                    return string.Empty;
                }
                int start = position;
                while (position < text.Length)
                {
                    if (Array.IndexOf(delimiters, text[position]) >= 0)
                    {
                        return text.Substring(start, position - start);
                    }
                    position++;
                }
                return text.Substring(start);
            }

            static Tokenizer()
            {
                ValueDelimiters = new char[1] { ';' };
                NameDelimiters = new char[2] { '=', ';' };
            }
        }

        private static readonly char[] DateSeparators;

        /// <summary>
        /// For path /a/b/c, withTrailingSlash gives /a/b/; a version above 0 without it gives /a/b;
        /// version 0 without it returns /a/b/c unchanged. A path whose only slash is the first
        /// character, such as /x, gives /.
        /// </summary>
        public static string GetDefaultPath(Uri uri, bool withTrailingSlash, int version)
        {
            string text = uri.AbsolutePath;
            if (text.Length == 0 || text[0] != '/')
            {
                return "/";
            }
            if (!withTrailingSlash && version == 0)
            {
                return text;
            }
            int lastSlash = text.LastIndexOf('/');
            if (lastSlash == 0)
            {
                return "/";
            }
            return text.Substring(0, withTrailingSlash ? (lastSlash + 1) : lastSlash);
        }

        /// <summary>
        /// Expired cookies are left out and the rest are joined with "; ". A version 0 cookie
        /// contributes only name=value. A version 1 cookie a=b with path /p gives
        /// $Version=1;a=b;$Path=/p, followed by $Domain and a quoted $Port when those are set.
        /// Names and values are written as stored, without quoting.
        /// </summary>
        public static string ToCookieHeader(CookieCollection cookies)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (Cookie cookie in cookies)
            {
                if (cookie.Expired)
                {
                    continue;
                }
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append("; ");
                }
                if (cookie.Version > 0)
                {
                    stringBuilder.Append(string.Format("$Version={0};", cookie.Version));
                }
                stringBuilder.Append(string.Format("{0}={1}", cookie.Name, cookie.Value));
                if (cookie.Version <= 0)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(cookie.Path))
                {
                    stringBuilder.Append(string.Format(";$Path={0}", cookie.Path));
                }
                if (!string.IsNullOrEmpty(cookie.Domain))
                {
                    stringBuilder.Append(string.Format(";$Domain={0}", cookie.Domain));
                }
                if (!string.IsNullOrEmpty(cookie.Port))
                {
                    stringBuilder.Append(string.Format(";$Port={0}", QuotePort(cookie.Port)));
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns null rather than throwing for empty input, an empty first name, or an attribute
        /// that raises one of the caught exceptions; a null text throws. ports is assigned from the
        /// Port attribute only when that attribute is present and non-empty.
        /// </summary>
        public static Cookie ParseSetCookie(string text, out int[] ports)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            ports = null;
            string[] array = SplitAttributes(text);
            if (array == null || array.Length == 0)
            {
                return null;
            }
            // The first piece is always taken as the cookie's name and value, never as an
            // attribute.
            SplitPair(array[0], out var name, out var value, out var _);
            if (name.Length == 0)
            {
                return null;
            }
            Cookie cookie;
            try
            {
                cookie = new Cookie(name, value);
                for (int i = 1; i < array.Length; i++)
                {
                    // Attribute names match case-insensitively after trimming, and unknown names
                    // are ignored. A flag such as Secure counts only when written without '='.
                    SplitPair(array[i], out var key, out var attributeValue, out var hasValue);
                    if (hasValue)
                    {
                        switch (key.ToLowerInvariant())
                        {
                            case "expires":
                                // Only the first Expires is applied, while Max-Age always
                                // overwrites, so Max-Age wins over Expires in either order.
                                if (cookie.Expires == default(DateTime))
                                {
                                    cookie.Expires = ParseExpires(attributeValue);
                                }
                                break;
                            case "max-age":
                                // The expiry is relative to local time now. A non-integer or
                                // out-of-range value throws and is caught below, discarding the
                                // cookie.
                                cookie.Expires = DateTime.Now.AddSeconds(int.Parse(attributeValue));
                                break;
                            case "domain":
                                cookie.Domain = attributeValue;
                                break;
                            case "path":
                                cookie.Path = attributeValue;
                                break;
                            case "comment":
                                cookie.Comment = attributeValue;
                                break;
                            case "commenturl":
                                // A value that is not an absolute URI throws UriFormatException,
                                // which also rejects the cookie.
                                cookie.CommentUri = new Uri(attributeValue);
                                break;
                            case "port":
                                if (attributeValue.Length != 0)
                                {
                                    cookie.Port = attributeValue;
                                    ports = ParsePorts(attributeValue);
                                }
                                break;
                            case "version":
                                cookie.Version = int.Parse(attributeValue);
                                break;
                        }
                    }
                    else
                    {
                        switch (key.ToLowerInvariant())
                        {
                            case "secure":
                                cookie.Secure = true;
                                break;
                            case "httponly":
                                cookie.HttpOnly = true;
                                break;
                            case "discard":
                                cookie.Discard = true;
                                break;
                        }
                    }
                }
                return cookie;
            }
            catch (CookieException)
            {
            }
            catch (UriFormatException)
            {
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            catch (ArgumentException)
            {
            }
            // Reached when one of the listed exceptions is thrown while building the cookie,
            // including any the Cookie constructor throws for invalid names.
            return null;
        }

        /// <summary>
        /// Returns null when the quoted form cannot be split; ParseSetCookie treats that the same
        /// as an empty header.
        /// </summary>
        private static string[] SplitAttributes(string text)
        {
            if (text.IndexOf('"') < 0)
            {
                return text.Split(';');
            }
            List<string> list = new List<string>();
            Tokenizer tokenizer = new Tokenizer(text);
            while (tokenizer.Current != Tokenizer.Eof)
            {
                // Quotes are kept so SplitPair and ParsePorts still see them, and a quoted ';'
                // stays inside its piece.
                string name = tokenizer.ReadToken(Tokenizer.NameDelimiters, true, false);
                if (name == null)
                {
                    // An unclosed quote rejects the whole header.
                    return null;
                }
                // After a name, only end of text, ';' or '=' is accepted; anything else, such as
                // text following a quoted name, rejects the header.
                switch (tokenizer.Current)
                {
                    case Tokenizer.Eof:
                        list.Add(name);
                        continue;
                    case ';':
                        tokenizer.Read();
                        list.Add(name);
                        continue;
                    case '=':
                        {
                            tokenizer.Read();
                            string value = tokenizer.ReadToken(Tokenizer.ValueDelimiters, true, false);
                            if (value == null)
                            {
                                return null;
                            }
                            if (tokenizer.Current == ';')
                            {
                                tokenizer.Read();
                                list.Add(string.Format("{0}={1}", name, value));
                            }
                            else if (tokenizer.Current == Tokenizer.Eof)
                            {
                                list.Add(string.Format("{0}={1}", name, value));
                            }
                            else
                            {
                                // For a="x"y;b the piece a="x" is kept, the trailing y is read and
                                // discarded, and the ';' is consumed so b starts the next piece.
                                list.Add(string.Format("{0}={1}", name, value));
                                do
                                {
                                    tokenizer.ReadToken(Tokenizer.ValueDelimiters, true, false);
                                }
                                while (tokenizer.Current != ';' && tokenizer.Current != Tokenizer.Eof);
                                tokenizer.Read();
                            }
                            continue;
                        }
                    default:
                        return null;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Requires the whole value in double quotes. The inside is a comma list with blank entries
        /// skipped, so a quoted 80, 443, gives 80 and 443. A non-numeric entry throws
        /// FormatException.
        /// </summary>
        private static int[] ParsePorts(string value)
        {
            if (value.Length < 2 || value[0] != '"' || value[value.Length - 1] != '"')
            {
                throw new FormatException("Invalid Port part.");
            }
            string[] array = value.TrimStart('"').TrimEnd('"').Split(',');
            List<int> list = new List<int>();
            foreach (string text in array)
            {
                string trimmed = text.Trim();
                if (trimmed.Length != 0)
                {
                    list.Add(int.Parse(trimmed));
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Tries DateTime.TryParse with the current culture first. The fallback expects exactly
        /// five space-separated fields in the order day-name, month, day, time, year. It rebuilds
        /// them as day-name, day month year time GMT before parsing again.
        /// </summary>
        private static DateTime ParseExpires(string value)
        {
            if (DateTime.TryParse(value, out var result))
            {
                return result;
            }
            string[] array = value.Trim().Split(DateSeparators, StringSplitOptions.RemoveEmptyEntries);
            if (array.Length != 5)
            {
                throw new FormatException("Invalid date time format.");
            }
            return DateTime.Parse(string.Format("{0}, {1} {2} {3} {4} GMT", array[0], array[2], array[1], array[4], array[3]));
        }

        /// <summary>
        /// Empty strings and values that already start and end with a quote pass through unchanged.
        /// Anything else is wrapped in quotes with inner quotes backslash-escaped, so 80,443
        /// becomes "80,443". A lone quote character has length one, so it is escaped and wrapped.
        /// </summary>
        private static string QuotePort(string port)
        {
            if (port.Length != 0 && (port.Length <= 1 || port[0] != '"' || port[port.Length - 1] != '"'))
            {
                return string.Format("\"{0}\"", port.Replace("\"", "\\\""));
            }
            return port;
        }

        /// <summary>
        /// Splits at the first '=' only, so a=b=c yields name a and value b=c, with both sides
        /// trimmed. Without '=', the whole trimmed text is the name, value is empty and hasValue is
        /// false.
        /// </summary>
        private static void SplitPair(string pair, out string name, out string value, out bool hasValue)
        {
            int index = pair.IndexOf('=');
            if (index < 0)
            {
                name = pair.Trim();
                value = string.Empty;
                hasValue = false;
                return;
            }
            name = pair.Substring(0, index).Trim();
            value = pair.Substring(index + 1).Trim();
            hasValue = true;
        }

        static CookieParser()
        {
            DateSeparators = new char[1] { ' ' };
        }
    }
}
