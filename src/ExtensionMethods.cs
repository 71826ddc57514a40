/*
 * Provides generic helpers that copy an object graph with BinaryFormatter, write and read objects
 * as DES-encrypted binary in files or byte arrays, convert strings to raw UTF-16 bytes and back,
 * and read an enum's Description attribute. Every encrypting or decrypting method builds a fresh
 * DESCryptoServiceProvider with the same class-wide key and IV, so output of SerializeToFile or
 * SerializeToBytes is read back by the matching Deserialize method. The persistent-data helpers
 * name the file after the type when no name is given, and the reading one logs any error and
 * returns default(T).
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ExtensionMethods
{
	static string desKeyString;
	/// <summary>
	/// The IV must be 8 bytes as well, matching the 64-bit DES block.
	/// </summary>
	static string desIVString;

	static ExtensionMethods()
	{
		// Key must be 8-bytes long
		desKeyString = "CHANGEME";
		desIVString = "CHANGEME";
		
		// Set in the static constructor so it is in place before any method of this class first
		// runs a BinaryFormatter.
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
	}

	/// <summary>
	/// Copies by serializing into memory and reading back; T and everything it references must be
	/// serializable, or Serialize throws.
	/// </summary>
	public static T DeepClone<T>(this T a)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(ms, a);
			ms.Position = 0;
			return (T)bf.Deserialize(ms);
		}
	}
	public static void SerializeToFile<T>(this T a, string path)
	{
		// DES cryptography service
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		
		// FileMode.Create replaces any existing file at path.
		using (FileStream fs = File.Open(path, FileMode.Create))
		{
			des.Key = System.Text.Encoding.ASCII.GetBytes(desKeyString);
			des.IV = System.Text.Encoding.ASCII.GetBytes(desIVString);
			// Disposing the crypto stream writes the final padded block, and it is disposed before
			// the file stream, so the order of the two using blocks matters.
			using (Stream cryptoStream = new CryptoStream(fs, des.CreateEncryptor(), CryptoStreamMode.Write))
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(cryptoStream, a);
			}
		}
	}
	
	/// <summary>
	/// The receiver is not used; it only lets T be inferred from a variable, as in data =
	/// data.DeserializeFromFile(path).
	/// </summary>
	public static T DeserializeFromFile<T>(this T a, string path)
	{
		return DeserializeFromFile<T>(path);
	}
	
	public static byte[] SerializeToBytes<T>(this T a)
	{
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		byte[] bytes;
		
		using (MemoryStream memoryStream = new MemoryStream())
		{
			des.Key = System.Text.Encoding.ASCII.GetBytes(desKeyString);
			des.IV = System.Text.Encoding.ASCII.GetBytes(desIVString);
			using (Stream cryptoStream = new CryptoStream(memoryStream, des.CreateEncryptor(), CryptoStreamMode.Write))
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(cryptoStream, a);
			}
			// cryptoStream was flushed at using, memoryStream already have data
			bytes = memoryStream.ToArray();
		}
		
		return bytes;
	}
	
	/// <summary>
	/// Reverses SerializeToBytes with the same key and IV.
	/// </summary>
	public static T DeserializeFromBytes<T>(byte[] bytes)
	{
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		
		using (MemoryStream memoryStream = new MemoryStream(bytes))
		{
			des.Key = System.Text.Encoding.ASCII.GetBytes(desKeyString);
			des.IV = System.Text.Encoding.ASCII.GetBytes(desIVString);
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateDecryptor(), CryptoStreamMode.Read))
			{
				BinaryFormatter bf = new BinaryFormatter();
				return (T)bf.Deserialize(cryptoStream);
			}
		}
	}
	
	public static byte[] GetBytes(string str)
	{
		// Copies the string's UTF-16 code units as raw memory, two bytes per char in the machine's
		// byte order: "ab" becomes 4 bytes.
		byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}

	public static string GetString(byte[] bytes)
	{
		// Inverse of GetBytes: 4 bytes give 2 chars.
		char[] chars = new char[bytes.Length / sizeof(char)];
		System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
		return new string(chars);
	}
	
	public static T DeserializeFromFile<T>(string path)
	{
		// DES cryptography service
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		
		// FileMode.Open throws if the file is missing; DeserializeFromPersistentDataPath catches
		// that.
		using (FileStream fs = File.Open(path, FileMode.Open))
		{
			des.Key = System.Text.Encoding.ASCII.GetBytes(desKeyString);
			des.IV = System.Text.Encoding.ASCII.GetBytes(desIVString);
			using (Stream cryptoStream = new CryptoStream(fs, des.CreateDecryptor(), CryptoStreamMode.Read))
			{
				BinaryFormatter bf = new BinaryFormatter();
				return (T)bf.Deserialize(cryptoStream);
			}
		}
	}

	public static void SaveToPersistentDataPath<T>(T obj, string fileName = "")
	{
		if (String.IsNullOrEmpty(fileName))
		{
			fileName = typeof (T).Name;
		}
		
		// With no name given, an object of a type named Settings is stored as
		// persistentDataPath/Settings.
		String path = Application.persistentDataPath + '/' + fileName;
		SerializeToFile<T>(obj, path);
	}
	
	public static T DeserializeFromPersistentDataPath<T>(string fileName = "")
	{
		T obj = default(T);
		if (String.IsNullOrEmpty(fileName))
		{
			fileName = typeof (T).Name;
		}
		String path = Application.persistentDataPath + '/' + fileName;
		
		// Any failure, such as a missing file or data holding another type, is logged and
		// default(T) is returned, which is null for reference types.
		try
		{
			obj = DeserializeFromFile<T>(path);
		}
		catch (Exception exc)
		{
			Debug.Log("Extension methods exception at Deserialize from persistent data path. Message: " + exc);
		}

		return obj;
	}

	public static string ToDescription(this Enum value)
	{
		Type type = value.GetType();
		FieldInfo field = type.GetField(value.ToString());
		System.ComponentModel.DescriptionAttribute[] attributes =
			field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)
			as System.ComponentModel.DescriptionAttribute[];
		// Null when the enum member carries no DescriptionAttribute.
		return attributes.Length > 0 ? attributes[0].Description : null;
	}
}
