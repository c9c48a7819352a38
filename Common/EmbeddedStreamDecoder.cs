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
		DESCryptoServiceProvider desCryptoServiceProvider = new DESCryptoServiceProvider();
		BinaryReader binaryReader = new BinaryReader(input);
		int num = (int)binaryReader.ReadUInt16();
		byte[] array = new byte[num];
		binaryReader.Read(array, 0, num);
		byte[] mask = new byte[4];
		binaryReader.Read(mask, 0, 4);
		for (int i = 0; i < num; i++)
		{
			array[i] ^= mask[i % 4];
		}
		BinaryReader binaryReader2 = new BinaryReader(new MemoryStream(array, false));
		binaryReader2.ReadString();
		bool flag = binaryReader2.ReadBoolean();
		bool flag2 = binaryReader2.ReadBoolean();
		int count = binaryReader2.ReadInt32();
		byte[] signature = new byte[count];
		binaryReader2.Read(signature, 0, count);
		bool flag3 = binaryReader2.ReadBoolean();
		int count2 = (int)binaryReader2.ReadByte();
		byte[] array3 = new byte[count2];
		RSACryptoServiceProvider rsacryptoServiceProvider = null;
		if (!flag3)
		{
			byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
			if (publicKey == null || publicKey.Length != 160)
			{
				throw new InvalidOperationException();
			}
			Buffer.BlockCopy(publicKey, 12, array3, 0, count2);
			array3[5] |= 128;
			rsacryptoServiceProvider = new RSACryptoServiceProvider();
			rsacryptoServiceProvider.ImportParameters(EmbeddedStreamDecoder.ReadRsaParameters(publicKey));
		}
		if (flag)
		{
			if (flag3)
			{
				binaryReader2.Read(array3, 0, count2);
			}
			int count3 = (int)binaryReader2.ReadByte();
			byte[] array4 = new byte[count3];
			binaryReader2.Read(array4, 0, count3);
			desCryptoServiceProvider.IV = array4;
			desCryptoServiceProvider.Key = array3;
		}
		MemoryStream memoryStream = new MemoryStream();
		if (flag)
		{
			using (CryptoStream cryptoStream = new CryptoStream(binaryReader.BaseStream, desCryptoServiceProvider.CreateDecryptor(), CryptoStreamMode.Read))
			{
				if (flag2)
				{
					av.kt(cryptoStream, memoryStream);
				}
				else
				{
					EmbeddedStreamDecoder.CopyStream(cryptoStream, memoryStream);
				}
			}
		}
		else if (flag2)
		{
			av.kt(binaryReader.BaseStream, memoryStream);
		}
		else
		{
			EmbeddedStreamDecoder.CopyStream(binaryReader.BaseStream, memoryStream);
		}
		if (rsacryptoServiceProvider != null)
		{
			memoryStream.Position = 0L;
			if (!EmbeddedStreamDecoder.VerifySignature(rsacryptoServiceProvider, memoryStream, signature))
			{
				throw new InvalidOperationException();
			}
		}
		memoryStream.Position = 0L;
		return memoryStream;
	}

	private static byte[] CopyBytes(byte[] source, int offset, int length)
	{
		if (source == null || source.Length < offset + length)
		{
			return null;
		}
		byte[] array = new byte[length];
		Array.Copy(source, offset, array, 0, length);
		return array;
	}

	private static void CopyStream(Stream source, Stream destination)
	{
		byte[] buffer = new byte[4096];
		for (;;)
		{
			int num = source.Read(buffer, 0, buffer.Length);
			if (num <= 0)
			{
				break;
			}
			destination.Write(buffer, 0, num);
		}
	}

	private static RSAParameters ReadRsaParameters(byte[] key)
	{
		bool flag = key.Length == 160;
		if (flag && !EmbeddedStreamDecoder.MatchesAt(key, EmbeddedStreamDecoder.PublicKeyMagic, 20))
		{
			return default(RSAParameters);
		}
		if (!flag && !EmbeddedStreamDecoder.MatchesAt(key, EmbeddedStreamDecoder.PrivateKeyMagic, 8))
		{
			return default(RSAParameters);
		}
		RSAParameters result = default(RSAParameters);
		int num2 = flag ? 20 : 8;
		num2 += 8;
		int num = 4;
		result.Exponent = EmbeddedStreamDecoder.CopyBytes(key, num2, num);
		Array.Reverse(result.Exponent);
		num2 += num;
		num = 128;
		result.Modulus = EmbeddedStreamDecoder.CopyBytes(key, num2, num);
		Array.Reverse(result.Modulus);
		if (flag)
		{
			return result;
		}
		num2 += num;
		num = 64;
		result.P = EmbeddedStreamDecoder.CopyBytes(key, num2, num);
		Array.Reverse(result.P);
		num2 += num;
		num = 64;
		result.Q = EmbeddedStreamDecoder.CopyBytes(key, num2, num);
		Array.Reverse(result.Q);
		num2 += num;
		num = 64;
		result.DP = EmbeddedStreamDecoder.CopyBytes(key, num2, num);
		Array.Reverse(result.DP);
		num2 += num;
		num = 64;
		result.DQ = EmbeddedStreamDecoder.CopyBytes(key, num2, num);
		Array.Reverse(result.DQ);
		num2 += num;
		num = 64;
		result.InverseQ = EmbeddedStreamDecoder.CopyBytes(key, num2, num);
		Array.Reverse(result.InverseQ);
		num2 += num;
		num = 128;
		result.D = EmbeddedStreamDecoder.CopyBytes(key, num2, num);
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

	private static bool VerifySignature(RSACryptoServiceProvider rsa, Stream data, byte[] signature)
	{
		SHA1CryptoServiceProvider sha1CryptoServiceProvider = new SHA1CryptoServiceProvider();
		byte[] rgbHash = sha1CryptoServiceProvider.ComputeHash(data);
		return rsa.VerifyHash(rgbHash, null, signature);
	}
}
