/*
 * Round-trips text through GZip: the string is encoded as UTF-8 and compressed, and decompressed
 * bytes are decoded back as UTF-8. DecompressString reads back exactly what CompressString writes.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Gardaria.Crypting
{
    /// <summary>
    /// UTF-8 text packed with GZip, as the dictionary apps' offline content is stored.
    /// </summary>
    public static class Compressor
    {
        public static string DecompressString(byte[] data)
        {
            // The whole input array is read as one GZip stream.
            using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        public static byte[] CompressString(string text)
        {
            var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                gzip.Write(bytes, 0, bytes.Length);
            }
            // The GZip stream is disposed first, which writes its final block. ToArray still works
            // on the closed MemoryStream.
            return output.ToArray();
        }
    }
}
