// Stands in for the game's web server: reads the fields a request sends (query string, url-encoded or multipart body).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

internal class FormFields
{
    private Dictionary<string, byte[]> values = new Dictionary<string, byte[]>();


    // The text of a field, or null when it was not sent.
    public string Get(string name)
    {
        byte[] value;
        if (!values.TryGetValue(name, out value))
        {
            return null;
        }
        return Encoding.UTF8.GetString(value);
    }


    // The bytes of a field (a file sent as binary data), or null when it was not sent.
    public byte[] GetBytes(string name)
    {
        byte[] value;
        return values.TryGetValue(name, out value) ? value : null;
    }


    // Body fields are read after the query string, so they win when a name is in both.
    public static FormFields Read(HttpListenerRequest request)
    {
        FormFields fields = new FormFields();
        fields.AddUrlEncoded(request.Url.Query.TrimStart('?'));

        byte[] body = ReadAll(request.InputStream);
        string contentType = request.ContentType == null ? string.Empty : request.ContentType;

        if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
        {
            fields.AddMultipart(body, Parameter(contentType, "boundary"));
        }
        else if (body.Length > 0)
        {
            fields.AddUrlEncoded(Encoding.UTF8.GetString(body));
        }
        return fields;
    }


    private void AddUrlEncoded(string text)
    {
        foreach (string pair in text.Split('&'))
        {
            if (pair.Length == 0)
            {
                continue;
            }
            int equals = pair.IndexOf('=');
            string name = equals < 0 ? pair : pair.Substring(0, equals);
            string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
            values[WebUtility.UrlDecode(name)] = Encoding.UTF8.GetBytes(WebUtility.UrlDecode(value));
        }
    }


    private void AddMultipart(byte[] body, string boundary)
    {
        if (string.IsNullOrEmpty(boundary))
        {
            return;
        }

        byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
        int position = IndexOf(body, delimiter, 0);
        while (position >= 0)
        {
            int start = position + delimiter.Length;

            // "--boundary--" closes the body
            if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
            {
                break;
            }
            start = SkipLineEnd(body, start);

            int next = IndexOf(body, delimiter, start);
            if (next < 0)
            {
                break;
            }

            // The line end before the next delimiter belongs to the delimiter
            int end = next;
            if (end - 1 >= start && body[end - 1] == '\n')
            {
                end--;
            }
            if (end - 1 >= start && body[end - 1] == '\r')
            {
                end--;
            }

            AddPart(body, start, end);
            position = next;
        }
    }


    private void AddPart(byte[] body, int start, int end)
    {
        int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
        int contentStart = headersEnd + 4;
        if (headersEnd < 0 || headersEnd > end)
        {
            headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\n\n"), start);
            contentStart = headersEnd + 2;
        }
        if (headersEnd < 0 || headersEnd > end)
        {
            return;
        }

        string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
        string name = null;
        foreach (string line in headers.Split('\n'))
        {
            if (line.TrimStart().StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
            {
                name = Parameter(line.Trim(), "name");
            }
        }
        if (name == null)
        {
            return;
        }

        byte[] content = new byte[Math.Max(0, end - contentStart)];
        Array.Copy(body, contentStart, content, 0, content.Length);
        values[name] = content;
    }


    // The value of "key=value" among the ';'-separated parts of a header, without quotes.
    private static string Parameter(string header, string key)
    {
        foreach (string part in header.Split(';'))
        {
            int equals = part.IndexOf('=');
            if (equals < 0)
            {
                continue;
            }
            if (part.Substring(0, equals).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
            {
                return part.Substring(equals + 1).Trim().Trim('"');
            }
        }
        return null;
    }


    private static int SkipLineEnd(byte[] data, int position)
    {
        if (position < data.Length && data[position] == '\r')
        {
            position++;
        }
        if (position < data.Length && data[position] == '\n')
        {
            position++;
        }
        return position;
    }


    private static int IndexOf(byte[] data, byte[] pattern, int start)
    {
        for (int i = start; i <= data.Length - pattern.Length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j])
            {
                j++;
            }
            if (j == pattern.Length)
            {
                return i;
            }
        }
        return -1;
    }


    private static byte[] ReadAll(Stream stream)
    {
        MemoryStream memory = new MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }
}
