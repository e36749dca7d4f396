/*
 * Unpacks a stream into a new MemoryStream. okb reads a length-prefixed header that is XOR-masked
 * with four bytes, and takes flags, a signature and key data from it. It then decrypts the rest of
 * the stream with DES, passes it to bam.oly, does both or does neither, and copies the result out.
 * When the header says the key is not embedded, the DES key and an RSA public key both come from
 * the executing assembly's 160-byte public key, and the unpacked bytes must pass an RSA signature
 * check over their SHA-1 hash. ParseKeyBlob, Slice and MatchesAt turn that key blob into
 * RSAParameters.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

[Obfuscation(Feature = "dead code", Exclude = true, StripAfterObfuscation = false)]
internal class bae
{
    /// <summary>
    /// Four-byte markers that ParseKeyBlob looks for inside a public or a private key blob.
    /// </summary>
    private static byte[] PublicKeyMagic;

    private static byte[] PrivateKeyMagic;

    static bae()
    {
        PublicKeyMagic = new byte[] { 82, 83, 65, 49 };
        PrivateKeyMagic = new byte[] { 82, 83, 65, 50 };
    }

    public static MemoryStream okb(Stream b0)
    {
        var reader = new BinaryReader(b0);
        var des = new DESCryptoServiceProvider();

        // The header size is an unsigned 16-bit prefix, so it ranges from 0 to 65535 bytes.
        int headerLength = reader.ReadUInt16();
        var header = new byte[headerLength];
        reader.Read(header, 0, headerLength);
        var mask = new byte[4];
        reader.Read(mask, 0, 4);
        // Each header byte is XORed with the mask in turn, so header byte 5 uses mask[1].
        for (int index = 0; index < headerLength; index++)
        {
            header[index] = (byte)(header[index] ^ mask[index % 4]);
        }

        var headerReader = new BinaryReader(new MemoryStream(header, false));
        // The leading string is read only to move past it.
        headerReader.ReadString();
        bool encrypted = headerReader.ReadBoolean();
        bool compressed = headerReader.ReadBoolean();
        int signatureLength = headerReader.ReadInt32();
        var signature = new byte[signatureLength];
        headerReader.Read(signature, 0, signatureLength);
        bool keyEmbedded = headerReader.ReadBoolean();
        // keyLength is read even when no key bytes follow, and it sizes the key buffer for either
        // key source.
        int keyLength = headerReader.ReadByte();
        var key = new byte[keyLength];
        RSACryptoServiceProvider rsa = null;

        if (!keyEmbedded)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            AssemblyName name = executingAssembly.GetName();
            byte[] publicKey = name.GetPublicKey();
            if (publicKey == null || publicKey.Length != 160)
            {
                throw new InvalidOperationException();
            }

            // The key is keyLength bytes starting at offset 12 of the public key, so with
            // keyLength 8 it is bytes 12 to 19. Setting the top bit of key[5] needs keyLength of
            // at least 6, or the index throws.
            Buffer.BlockCopy(publicKey, 12, key, 0, keyLength);
            key[5] |= 128;
            rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(ParseKeyBlob(publicKey));
        }

        if (encrypted)
        {
            // An embedded key is read only here. A header that sets keyEmbedded without encryption
            // carries no key and, because rsa stays null, skips the signature check.
            if (keyEmbedded)
            {
                headerReader.Read(key, 0, keyLength);
            }

            int ivLength = headerReader.ReadByte();
            var iv = new byte[ivLength];
            headerReader.Read(iv, 0, ivLength);
            des.IV = iv;
            des.Key = key;
        }

        var output = new MemoryStream();
        if (encrypted)
        {
            // The payload is whatever remains in b0 after the header and the mask.
            using (var cryptoStream = new CryptoStream(reader.BaseStream, des.CreateDecryptor(), CryptoStreamMode.Read))
            {
                if (compressed)
                {
                    bam.oly(cryptoStream, output);
                }
                else
                {
                    CopyStream(cryptoStream, output);
                }
            }
        }
        else if (compressed)
        {
            bam.oly(reader.BaseStream, output);
        }
        else
        {
            CopyStream(reader.BaseStream, output);
        }

        // The signature is checked only when the key came from the assembly.
        if (rsa != null)
        {
            // Rewinding lets the hash cover the whole unpacked output. The second rewind hands the
            // caller a stream that reads from the start.
            output.Position = 0L;
            if (!VerifySignature(rsa, output, signature))
            {
                throw new InvalidOperationException();
            }
        }

        output.Position = 0L;
        return output;
    }

    private static byte[] Slice(byte[] source, int offset, int length)
    {
        byte[] result;
        // Returns null when the source is null or too short for the requested range.
        if (source == null || source.Length < offset + length)
        {
            result = null;
        }
        else
        {
            result = new byte[length];
            Array.Copy(source, offset, result, 0, length);
        }
        return result;
    }

    private static void CopyStream(Stream source, Stream destination)
    {
        var array = new byte[4096];
        while (true)
        {
            // The loop ends once Read returns 0.
            var num = source.Read(array, 0, array.Length);
            if (num <= 0)
            {
                break;
            }

            destination.Write(array, 0, num);
        }
    }

    private static RSAParameters ParseKeyBlob(byte[] blob)
    {
        // A 160-byte blob is parsed as a public key, and any other length is parsed as a private
        // key.
        bool isPublic = blob.Length == 160;
        if (isPublic)
        {
            if (!MatchesAt(blob, PublicKeyMagic, 20))
            {
                return default(RSAParameters);
            }
        }
        else if (!MatchesAt(blob, PrivateKeyMagic, 8))
        {
            return default(RSAParameters);
        }

        var result = new RSAParameters();
        int offset = isPublic ? 20 : 8;
        // Skips the four marker bytes and the four bytes that follow them.
        offset += 8;

        int length = 4;
        result.Exponent = Slice(blob, offset, length);
        // Reversed because RSAParameters takes the opposite byte order from the blob.
        Array.Reverse(result.Exponent);
        offset += length;

        length = 128;
        result.Modulus = Slice(blob, offset, length);
        Array.Reverse(result.Modulus);

        // In a public blob the offset is 20+8=28, the exponent is bytes 28 to 31 and the modulus
        // is bytes 32 to 159, which ends at the blob's last byte.
        if (isPublic)
        {
            return result;
        }

        // In a private blob the offset is 8+8=16, the modulus is bytes 20 to 147, and P starts at
        // byte 148.
        offset += length;
        length = 64;
        result.P = Slice(blob, offset, length);
        Array.Reverse(result.P);
        offset += length;

        length = 64;
        result.Q = Slice(blob, offset, length);
        Array.Reverse(result.Q);
        offset += length;

        length = 64;
        result.DP = Slice(blob, offset, length);
        Array.Reverse(result.DP);
        offset += length;

        length = 64;
        result.DQ = Slice(blob, offset, length);
        Array.Reverse(result.DQ);
        offset += length;

        length = 64;
        result.InverseQ = Slice(blob, offset, length);
        Array.Reverse(result.InverseQ);
        offset += length;

        length = 128;
        result.D = Slice(blob, offset, length);
        Array.Reverse(result.D);
        return result;
    }

    private static bool MatchesAt(byte[] data, byte[] pattern, int offset)
    {
        var save = 0;
        while (save < pattern.Length)
        {
            try
            {
                // An offset past the end of data throws, and finally advances the counter even
                // when the method returns.
                if (data[save + offset] != pattern[save])
                {
                    return false;
                }
            }
            finally
            {
                save++;
            }
        }

        return true;
    }

    private static bool VerifySignature(RSACryptoServiceProvider rsa, Stream data, byte[] signature)
    {
        // The hash covers data from its current position to its end.
        var sha1CryptoServiceProvider = new SHA1CryptoServiceProvider();
        var array = sha1CryptoServiceProvider.ComputeHash(data);
        return rsa.VerifyHash(array, null, signature);
    }

    internal static int okh(int a)
    {
        // Maps five specific inputs to fixed values and returns -1 for any other input.
        switch (a)
        {
            case 83:
                return 21;
            case 85:
                return 4;
            case 87:
                return 10;
            case 90:
                return 6;
            case 92:
                return 8;
            default:
                return -1;
        }
    }
}
