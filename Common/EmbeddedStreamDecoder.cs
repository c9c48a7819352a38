/*
 * Unpacks an embedded data stream into memory. Decode reads a length-prefixed, XOR-masked header
 * that says whether the body is encrypted, compressed and signed, then sets up DES from that
 * header and copies or expands the rest of the input into a MemoryStream. When the header does not
 * carry the key, the key and an RSA public key come from the running assembly's public key, and
 * the decoded bytes must pass a SHA-1 signature check. ReadRsaParameters, CopyBytes and MatchesAt
 * turn the raw key blob into RSAParameters.
 */
using System;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;

[Obfuscation(Exclude = true, StripAfterObfuscation = false, Feature = "dead code")]
internal class EmbeddedStreamDecoder
{
	private static byte[] PublicKeyMagic;

	private static byte[] PrivateKeyMagic;

	static EmbeddedStreamDecoder()
	{
		EmbeddedStreamDecoder.PublicKeyMagic = new byte[]
		{
			82,
			83,
			65,
			49
		};
		EmbeddedStreamDecoder.PrivateKeyMagic = new byte[]
		{
			82,
			83,
			65,
			50
		};
	}

	public static Stream Decode(Stream input)
	{
		DESCryptoServiceProvider cryptProvider = new DESCryptoServiceProvider();
		BinaryReader binaryReader = new BinaryReader(input);
		// Stream layout: a UInt16 header length, the header bytes, then a 4-byte mask, and the
		// body follows directly after the mask.
		int headerLength = binaryReader.ReadUInt16();
		byte[] header = new byte[headerLength];
		binaryReader.Read(header, 0, headerLength);
		byte[] mask = new byte[4];
		binaryReader.Read(mask, 0, 4);
		for (int i = 0; i < headerLength; i++)
		{
			// The mask repeats every four bytes; for example, header byte 5 is XORed with mask[1].
			header[i] ^= mask[i % 4];
		}
		BinaryReader headerReader = new BinaryReader(new MemoryStream(header, false));
		// The leading string is read only to move past it.
		headerReader.ReadString();
		bool encrypted = headerReader.ReadBoolean();
		bool compressed = headerReader.ReadBoolean();
		int signatureLength = headerReader.ReadInt32();
		byte[] signature = new byte[signatureLength];
		headerReader.Read(signature, 0, signatureLength);
		bool keyInHeader = headerReader.ReadBoolean();
		int keyLength = headerReader.ReadByte();
		byte[] key = new byte[keyLength];
		RSACryptoServiceProvider rsa = null;
		// The signature is checked only on this path; with a key in the header, rsa stays null and
		// the decoded data is returned unverified.
		if (!keyInHeader)
		{
			byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
			// The length must be 160 because ReadRsaParameters reads exactly this length as a
			// public-only blob.
			if (publicKey == null || publicKey.Length != 160)
			{
				throw new InvalidOperationException();
			}
			Buffer.BlockCopy(publicKey, 12, key, 0, keyLength);
			key[5] |= 128;
			rsa = new RSACryptoServiceProvider();
			rsa.ImportParameters(EmbeddedStreamDecoder.ReadRsaParameters(publicKey));
		}
		if (encrypted)
		{
			if (keyInHeader)
			{
				// Key bytes come from the header only when both flags are set, so an encrypted
				// body with keyInHeader false decrypts with the bytes taken from the assembly key.
				headerReader.Read(key, 0, keyLength);
			}
			int ivLength = headerReader.ReadByte();
			byte[] iv = new byte[ivLength];
			headerReader.Read(iv, 0, ivLength);
			cryptProvider.IV = iv;
			cryptProvider.Key = key;
		}
		MemoryStream memoryStream = new MemoryStream();
		if (encrypted)
		{
			using (CryptoStream cryptoStream = new CryptoStream(binaryReader.BaseStream, cryptProvider.CreateDecryptor(), CryptoStreamMode.Read))
			{
				if (compressed)
				{
					av.kt(cryptoStream, memoryStream);
				}
				else
				{
					EmbeddedStreamDecoder.CopyStream(cryptoStream, memoryStream);
				}
			}
		}
		else if (compressed)
		{
			av.kt(binaryReader.BaseStream, memoryStream);
		}
		else
		{
			EmbeddedStreamDecoder.CopyStream(binaryReader.BaseStream, memoryStream);
		}
		if (rsa != null)
		{
			// The hash has to cover the whole decoded body, so the position is rewound after the
			// writes.
			memoryStream.Position = 0L;
			if (!EmbeddedStreamDecoder.VerifySignature(rsa, memoryStream, signature))
			{
				throw new InvalidOperationException();
			}
		}
		// Callers get the stream at position 0.
		memoryStream.Position = 0L;
		return memoryStream;
	}

	private static byte[] CopyBytes(byte[] source, int offset, int length)
	{
		// A null result makes the following Array.Reverse throw, so a blob that is too short fails
		// instead of producing partial parameters.
		if (source == null || source.Length < offset + length)
		{
			return null;
		}
		byte[] slice = new byte[length];
		Array.Copy(source, offset, slice, 0, length);
		return slice;
	}

	private static void CopyStream(Stream source, Stream destination)
	{
		byte[] buffer = new byte[4096];
		for (;;)
		{
			int read = source.Read(buffer, 0, buffer.Length);
			if (read <= 0)
			{
				break;
			}
			destination.Write(buffer, 0, read);
		}
	}

	private static RSAParameters ReadRsaParameters(byte[] key)
	{
		bool publicOnly = key.Length == 160;
		if (publicOnly && !EmbeddedStreamDecoder.MatchesAt(key, EmbeddedStreamDecoder.PublicKeyMagic, 20))
		{
			return default(RSAParameters);
		}
		if (!publicOnly && !EmbeddedStreamDecoder.MatchesAt(key, EmbeddedStreamDecoder.PrivateKeyMagic, 8))
		{
			return default(RSAParameters);
		}
		RSAParameters result = default(RSAParameters);
		// Public blob (160 bytes): exponent at 28..31 and modulus at 32..159. Private blob:
		// exponent at 16..19, modulus at 20..147, then 64-byte fields up to index 467 and D at
		// 468..595.
		int startIndex = publicOnly ? 20 : 8;
		startIndex += 8;
		int count = 4;
		result.Exponent = EmbeddedStreamDecoder.CopyBytes(key, startIndex, count);
		// The blob stores each number least-significant byte first, while RSAParameters expects
		// big-endian.
		Array.Reverse(result.Exponent);
		startIndex += count;
		count = 128;
		result.Modulus = EmbeddedStreamDecoder.CopyBytes(key, startIndex, count);
		Array.Reverse(result.Modulus);
		if (publicOnly)
		{
			return result;
		}
		startIndex += count;
		count = 64;
		result.P = EmbeddedStreamDecoder.CopyBytes(key, startIndex, count);
		Array.Reverse(result.P);
		startIndex += count;
		count = 64;
		result.Q = EmbeddedStreamDecoder.CopyBytes(key, startIndex, count);
		Array.Reverse(result.Q);
		startIndex += count;
		count = 64;
		result.DP = EmbeddedStreamDecoder.CopyBytes(key, startIndex, count);
		Array.Reverse(result.DP);
		startIndex += count;
		count = 64;
		result.DQ = EmbeddedStreamDecoder.CopyBytes(key, startIndex, count);
		Array.Reverse(result.DQ);
		startIndex += count;
		count = 64;
		result.InverseQ = EmbeddedStreamDecoder.CopyBytes(key, startIndex, count);
		Array.Reverse(result.InverseQ);
		startIndex += count;
		count = 128;
		result.D = EmbeddedStreamDecoder.CopyBytes(key, startIndex, count);
		Array.Reverse(result.D);
		return result;
	}

	private static bool MatchesAt(byte[] data, byte[] pattern, int offset)
	{
		// Nothing checks bounds, so the caller must make sure offset plus the pattern length fits
		// inside data.
		for (int i = 0; i < pattern.Length; i++)
		{
			if (data[i + offset] != pattern[i])
			{
				return false;
			}
		}
		return true;
	}

	private static bool VerifySignature(RSACryptoServiceProvider rsa, Stream data, byte[] signature)
	{
		SHA1CryptoServiceProvider sha1CryptoServiceProvider = new SHA1CryptoServiceProvider();
		byte[] rgbHash = sha1CryptoServiceProvider.ComputeHash(data);
		return rsa.VerifyHash(rgbHash, null, signature);
	}
}
