// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA Encoder and Decoder: they hand on to the LZMA coder of the NuGet
// package SharpCompress. The encoder writes the 5 property bytes (lc/lp/pb byte, dictionary size) and raw LZMA data,
// which the decoder reads back given those bytes and the decoded size.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Encoder
	{
		// SharpCompress's encoder always codes with these literal and position bits.
		const int PackagePosStateBits = 2, PackageLitContextBits = 3, PackageLitPosBits = 0;

		int dictionarySize = 1 << 22;
		int posStateBits = PackagePosStateBits, litContextBits = PackageLitContextBits, litPosBits = PackageLitPosBits;
		int numFastBytes = 32;
		bool endMarker;

		public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
		{
			for (int i = 0; i < properties.Length; i++)
			{
				object value = properties[i];
				switch (propIDs[i])
				{
					case CoderPropID.DictionarySize:
						dictionarySize = Int(value, 1, 3 << 29, propIDs[i]);
						break;
					case CoderPropID.PosStateBits:
						posStateBits = Int(value, 0, 4, propIDs[i]);
						break;
					case CoderPropID.LitContextBits:
						litContextBits = Int(value, 0, 8, propIDs[i]);
						break;
					case CoderPropID.LitPosBits:
						litPosBits = Int(value, 0, 4, propIDs[i]);
						break;
					case CoderPropID.NumFastBytes:
						numFastBytes = Int(value, 5, 273, propIDs[i]);
						break;
					case CoderPropID.Algorithm:
						// How hard the encoder searches: SharpCompress searches its own way, and the output reads back the same.
						Int(value, 0, int.MaxValue, propIDs[i]);
						break;
					case CoderPropID.MatchFinder:
						// A binary-tree match finder; SharpCompress's is BT4, and the choice does not change the format.
						string finder = value as string;
						if (finder == null || (!finder.Equals("BT2", StringComparison.OrdinalIgnoreCase) && !finder.Equals("BT4", StringComparison.OrdinalIgnoreCase)))
							throw new ArgumentException("LZMA: unknown match finder '" + value + "' (BT2 or BT4)");
						break;
					case CoderPropID.EndMarker:
						if (!(value is bool))
							throw new ArgumentException("LZMA: EndMarker must be a bool");
						endMarker = (bool)value;
						break;
				}
			}
			if (posStateBits != PackagePosStateBits || litContextBits != PackageLitContextBits || litPosBits != PackageLitPosBits)
				throw new NotSupportedException("LZMA: SharpCompress encodes only with pb=2, lc=3, lp=0");
		}

		static int Int(object value, int min, int max, CoderPropID id)
		{
			if (!(value is int) || (int)value < min || (int)value > max)
				throw new ArgumentException("LZMA: " + id + " must be an int from " + min + " to " + max + ", not '" + value + "'");
			return (int)value;
		}

		public void WriteCoderProperties(Stream outStream)
		{
			var properties = new byte[5];
			properties[0] = (byte)((posStateBits * 5 + litPosBits) * 9 + litContextBits);
			for (int i = 0; i < 4; i++)
				properties[1 + i] = (byte)(dictionarySize >> (8 * i));
			outStream.Write(properties, 0, 5);
		}

		// Codes inSize bytes of inStream (all of it when inSize is -1) into outStream; the decoder needs the size unless an
		// end marker was asked for. outSize and progress are not used, as in the SDK.
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			var lzma = new LzmaStream(new LzmaEncoderProperties(endMarker, dictionarySize, numFastBytes), false, outStream);
			var buffer = new byte[81920];
			long left = inSize < 0 ? long.MaxValue : inSize;
			int read;
			while (left > 0 && (read = inStream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
			{
				lzma.Write(buffer, 0, read);
				left -= read;
			}
			lzma.Dispose();
		}
	}

	public class Decoder
	{
		readonly SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();

		public void SetDecoderProperties(byte[] properties)
		{
			decoder.SetDecoderProperties(properties);
		}

		// Decodes outSize bytes from inStream into outStream (to the end marker when outSize is -1); progress is not reported.
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			// An empty text codes to the coder's 5 start bytes alone, which SharpCompress cannot read back: nothing to decode.
			if (outSize == 0)
				return;
			decoder.Code(inStream, outStream, inSize, outSize, null);
		}
	}
}
