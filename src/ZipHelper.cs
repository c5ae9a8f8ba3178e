/*
 * GZip for text kept in strings: the UTF-8 bytes are compressed and written as Base64, and read
 * back the same way.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

public class ZipHelper
{
    public static string GZipCompressString(string text)
    {
        byte[] data = Encoding.UTF8.GetBytes(text);
        using (MemoryStream ms = new MemoryStream())
        {
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress))
            {
                zip.Write(data, 0, data.Length);
            }
            return Convert.ToBase64String(ms.ToArray());
        }
    }

    public static string GZipDecompressString(string base64)
    {
        byte[] data = Convert.FromBase64String(base64);
        using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        {
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
