/*
 * Unmasks a framed header from the input, then copies, decrypts and/or inflates the remaining
 * bytes into a MemoryStream returned at position 0. DecryptPayload drives this path. When the
 * header does not carry the key, it takes the key, plus an RSA key built by ParseKeyBlob, from the
 * executing assembly's public key and checks the output with VerifySignature. The static
 * constructor fills the magic arrays that ParseKeyBlob tests.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

[Obfuscation(Feature = "dead code", Exclude = true, StripAfterObfuscation = false)]
internal class SignedPayloadReader
{
	private static byte[] publicKeyMagic;

	private static byte[] privateKeyMagic;

	public static Stream DecryptPayload(Stream input)
	{
		BinaryReader binaryReader = new BinaryReader(input);
		DESCryptoServiceProvider cryptProvider = new DESCryptoServiceProvider();
		int headerLength = binaryReader.ReadUInt16();
		byte[] header = new byte[headerLength];
		binaryReader.Read(header, 0, headerLength);
		byte[] mask = new byte[4];
		binaryReader.Read(mask, 0, 4);
		// XORs each header byte with mask[i % 4], so byte 5 uses mask[1] and byte 8 wraps back to
		// mask[0].
		for (int i = 0; i < headerLength; i++)
		{
			header[i] ^= mask[i % 4];
		}
		BinaryReader headerReader = new BinaryReader(new MemoryStream(header, false));
		// This call only steps past a length-prefixed string; its value is not used.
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
		// Only this path creates rsa, so only payloads whose key is not carried in the header get
		// their signature checked.
		if (!keyInHeader)
		{
			byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
			if (publicKey == null || publicKey.Length != 160)
			{
				throw new InvalidOperationException();
			}
			Buffer.BlockCopy(publicKey, 12, key, 0, keyLength);
			key[5] |= 128;
			rsa = new RSACryptoServiceProvider();
			rsa.ImportParameters(ParseKeyBlob(publicKey));
		}
		if (encrypted)
		{
			if (keyInHeader)
			{
				headerReader.Read(key, 0, keyLength);
			}
			int ivLength = headerReader.ReadByte();
			byte[] iv = new byte[ivLength];
			headerReader.Read(iv, 0, ivLength);
			cryptProvider.IV = iv;
			cryptProvider.Key = key;
		}
		MemoryStream output = new MemoryStream();
		if (encrypted)
		{
			// The body after the header and mask is decrypted first; if it is also flagged as
			// compressed, the decrypted bytes go on to bg.Inflate.
			CryptoStream cryptoStream = new CryptoStream(binaryReader.BaseStream, cryptProvider.CreateDecryptor(), CryptoStreamMode.Read);
			try
			{
				if (compressed)
				{
					bg.Inflate(cryptoStream, output);
				}
				else
				{
					CopyStream(cryptoStream, output);
				}
			}
			finally
			{
				if (cryptoStream != null)
				{
					((IDisposable)cryptoStream).Dispose();
				}
			}
		}
		else if (compressed)
		{
			bg.Inflate(binaryReader.BaseStream, output);
		}
		else
		{
			CopyStream(binaryReader.BaseStream, output);
		}
		// The signature covers the final output, not the stored bytes. The position is rewound
		// because hashing reads from the current position to the end.
		if (rsa != null)
		{
			output.Position = 0L;
			if (!VerifySignature(rsa, output, signature))
			{
				throw new InvalidOperationException();
			}
		}
		output.Position = 0L;
		return output;
	}

	private static byte[] ReadSlice(byte[] data, int offset, int count)
	{
		if (data != null)
		{
			if (data.Length >= offset + count)
			{
				byte[] array = new byte[count];
				Array.Copy(data, offset, array, 0, count);
				return array;
			}
			return null;
		}
		return null;
	}

	private static void CopyStream(Stream source, Stream destination)
	{
		byte[] array = new byte[4096];
		int num;
		while ((num = source.Read(array, 0, array.Length)) > 0)
		{
			destination.Write(array, 0, num);
		}
	}

	/// <summary>
	/// A 160-byte blob is read as public-only with its magic at offset 20; any other length is read
	/// as a private key with its magic at 8, and a mismatch returns an empty RSAParameters. Fields
	/// start 8 bytes past the magic and are reversed from the blob's little-endian order into the
	/// big-endian order RSAParameters uses. Public trace: exponent 28..31, modulus 32..159, ending
	/// exactly at 160.
	/// </summary>
	private static RSAParameters ParseKeyBlob(byte[] blob)
	{
		bool publicOnly = blob.Length == 160;
		if (publicOnly && !MatchesAt(blob, publicKeyMagic, 20))
		{
			return default(RSAParameters);
		}
		if (!publicOnly && !MatchesAt(blob, privateKeyMagic, 8))
		{
			return default(RSAParameters);
		}
		RSAParameters result = default(RSAParameters);
		int startIndex = (publicOnly ? 20 : 8);
		startIndex += 8;
		int count = 4;
		result.Exponent = ReadSlice(blob, startIndex, count);
		Array.Reverse(result.Exponent);
		startIndex += count;
		count = 128;
		result.Modulus = ReadSlice(blob, startIndex, count);
		Array.Reverse(result.Modulus);
		if (publicOnly)
		{
			return result;
		}
		startIndex += count;
		count = 64;
		result.P = ReadSlice(blob, startIndex, count);
		Array.Reverse(result.P);
		startIndex += count;
		count = 64;
		result.Q = ReadSlice(blob, startIndex, count);
		Array.Reverse(result.Q);
		startIndex += count;
		count = 64;
		result.DP = ReadSlice(blob, startIndex, count);
		Array.Reverse(result.DP);
		startIndex += count;
		count = 64;
		result.DQ = ReadSlice(blob, startIndex, count);
		Array.Reverse(result.DQ);
		startIndex += count;
		count = 64;
		result.InverseQ = ReadSlice(blob, startIndex, count);
		Array.Reverse(result.InverseQ);
		startIndex += count;
		count = 128;
		result.D = ReadSlice(blob, startIndex, count);
		Array.Reverse(result.D);
		return result;
	}

	private static bool MatchesAt(byte[] data, byte[] pattern, int offset)
	{
		for (int i = 0; i < pattern.Length; i++)
		{
			if (data[i + offset] != pattern[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Hashes the stream with SHA-1 from its current position to the end and checks that digest
	/// against the signature with the given RSA key.
	/// </summary>
	private static bool VerifySignature(RSACryptoServiceProvider rsa, Stream data, byte[] signature)
	{
		SHA1CryptoServiceProvider sHA1CryptoServiceProvider = new SHA1CryptoServiceProvider();
		return rsa.VerifyHash(sHA1CryptoServiceProvider.ComputeHash(data), null, signature);
	}

	static SignedPayloadReader()
	{
		publicKeyMagic = new byte[4] { 82, 83, 65, 49 };
		privateKeyMagic = new byte[4] { 82, 83, 65, 50 };
	}
}
