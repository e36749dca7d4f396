/*
 * Stores strings as LZMA-compressed files under Application.persistentDataPath, one file per
 * domain key, and reads them back. SetData and GetData share one file layout and the codec
 * settings fixed once in the static constructor. getFile turns a domain into the same path for
 * every method. HasDomain, getLastModifiedTime, Remove and RemoveAll query or delete those files,
 * and RemoveAll clears every file with the cache extension.
 */
using System;
using System.IO;
using System.Text;
using SevenZip;
using UnityEngine;

internal class CompressedDataCache
{
    private const string CacheExt = ".akd";
    /// <summary>
    /// Caps the string length on write, and the stored byte count on read, at 2097152.
    /// </summary>
    private const uint MaxDataSize = 2097152u;
    private static readonly int DICTIONARY_SIZE;
    private static readonly int POS_STATE_BITS;
    private static readonly int LIT_CONTEXT_BITS;
    private static readonly int LIT_POS_BITS;
    private static readonly int ALGORITHM;
    private static readonly int NUM_FAST_BYTES;
    private static readonly string MATCH_FINDER;
    private static readonly bool END_MARKER;
    private static readonly CoderPropID[] _codecDescriptors;
    private static readonly object[] _codecParams;

    static CompressedDataCache()
    {
        DICTIONARY_SIZE = 16384;
        POS_STATE_BITS = 2;
        LIT_CONTEXT_BITS = 3;
        LIT_POS_BITS = 0;
        ALGORITHM = 2;
        NUM_FAST_BYTES = 128;
        MATCH_FINDER = "BT4";
        END_MARKER = false;
        // _codecDescriptors and _codecParams are parallel arrays paired by index, so their orders
        // must stay matched.
        _codecDescriptors = new CoderPropID[]
        {
      CoderPropID.DictionarySize,
      CoderPropID.PosStateBits,
      CoderPropID.LitContextBits,
      CoderPropID.LitPosBits,
      CoderPropID.Algorithm,
      CoderPropID.NumFastBytes,
      CoderPropID.MatchFinder,
      CoderPropID.EndMarker
        };
        _codecParams = new object[]
        {
      DICTIONARY_SIZE,
      POS_STATE_BITS,
      LIT_CONTEXT_BITS,
      LIT_POS_BITS,
      ALGORITHM,
      NUM_FAST_BYTES,
      MATCH_FINDER,
            END_MARKER
        };
    }

    public static void SetData(string domain, string value)
    {
        var length = value.Length;
        if (length > MaxDataSize)
            throw new IOException("Data size limit reached");
        var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(value));
        var fileStream = new FileStream(getFile(domain), FileMode.Create);
        var encoder = new SevenZip.Compression.LZMA.Encoder();
        encoder.SetCoderProperties(_codecDescriptors, _codecParams);
        // Writes the coder property header, then the uncompressed byte count as a 4-byte uint,
        // then the LZMA stream; GetData reads these back in the same order.
        encoder.WriteCoderProperties(fileStream);
        fileStream.Write(BitConverter.GetBytes((uint)memoryStream.Length), 0, 4);
        encoder.Code(memoryStream, fileStream, memoryStream.Length, -1L, null);
        fileStream.Flush();
        fileStream.Close();
    }

    public static string GetData(string domain)
    {
        var file = getFile(domain);
        var fileStream = new FileStream(file, FileMode.Open);
        // These five bytes are the coder properties that WriteCoderProperties put first in the
        // file.
        var buffer1 = new byte[5];
        fileStream.Read(buffer1, 0, 5);
        var buffer2 = new byte[4];
        fileStream.Read(buffer2, 0, 4);
        var num1 = BitConverter.ToUInt32(buffer2, 0);
        if (num1 > MaxDataSize)
            throw new IOException("Data size limit reached");
        var memoryStream = new MemoryStream((int)num1);
        var decoder = new SevenZip.Compression.LZMA.Decoder();
        decoder.SetDecoderProperties(buffer1);
        // Decoding stops after num1 output bytes.
        decoder.Code(fileStream, memoryStream, fileStream.Length, num1, null);
        fileStream.Close();
        return Encoding.UTF8.GetString(memoryStream.GetBuffer());
    }

    public static bool HasDomain(string domain)
    {
        try
        {
            // Any exception while building or checking the path yields false.
            return File.Exists(getFile(domain));
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static long getLastModifiedTime(string domain)
    {
        var file = getFile(domain);
        var dateTime = File.GetLastWriteTimeUtc(file);
        // Converts the UTC write time to Unix seconds, and the cast drops any fraction.
        return (long)(dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    public static void Remove(string domain)
    {
        File.Delete(getFile(domain));
    }

    public static void RemoveAll()
    {
        // Deletes every file ending in .akd in the folder that getFile targets, whether or not
        // SetData wrote it.
        var files = Directory.GetFiles(Application.persistentDataPath);
        for (var index = 0; index < files.Length; ++index)
        {
            var str = files[index];
            if (str.EndsWith(CacheExt))
                File.Delete(str);
        }
    }

    private static string getFile(string a)
    {
        // Names the file after the first four bytes of the domain's MD5 hash, read as a signed
        // Int32, so a name may begin with a minus sign.
        return Application.persistentDataPath + Path.DirectorySeparatorChar + BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(a)), 0).ToString() + CacheExt;
    }
}
