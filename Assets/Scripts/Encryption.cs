// The save format's text, hashes and encryption: saves are JSON text (a leading "/*json*/" marks the
// game's own writers), hashed to catch edits and, when GlobalSetup.EncryptSave is on, stored
// AES-encrypted with the device's key (GlobalSetup.DeviceIdHash, GlobalSetup.iv) as base64.
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using JsonFx.Json;

public static class Encryption
{
    public static string Serialize(object data)
    {
        JsonHelper.ClearPath();
        MethodInfo own = data.GetType().GetMethod("Serialize", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
        if (own != null && own.ReturnType == typeof(string))
        {
            return (string)own.Invoke(data, null);
        }
        return JsonWriter.Serialize(data);
    }

    public static string Encrypt(string text)
    {
        using (Aes aes = CreateAes())
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    // The text as JSON: plain text is returned as it is, encrypted text decrypted. Text that cannot
    // be decrypted comes back unchanged, so IsDecrypted refuses it.
    public static string AutoDecryptJson(string data)
    {
        JsonHelper.ClearPath();
        if (data == null || IsDecrypted(data) || data.Trim().Length == 0)
        {
            return data;
        }
        try
        {
            byte[] cipher = Convert.FromBase64String(data.Trim());
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("Cannot decrypt: " + e.Message);
            return data;
        }
    }

    // Bytes from the server: plain text, base64 text of an encrypted save, or its raw cipher bytes.
    public static string AutoDecryptJson(byte[] data)
    {
        if (data == null)
        {
            return null;
        }
        string text = Encoding.UTF8.GetString(data);
        if (IsDecrypted(text) || data.Length == 0 || data.Length % 16 != 0)
        {
            return AutoDecryptJson(text);
        }
        try
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
        catch (CryptographicException)
        {
            return AutoDecryptJson(text);
        }
    }

    public static bool IsDecrypted(string text)
    {
        string t = text.TrimStart();
        return t.StartsWith("/*json*/") || t.StartsWith("{") || t.StartsWith("[");
    }

    public static byte[] Hash(string text)
    {
        using (SHA256 sha = SHA256.Create())
        {
            return sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }

    public static string HashString(string text)
    {
        return WWWRequestEncoder.ByteArrayToHexString(Hash(text));
    }

    // FNV-1a over the UTF-8 bytes: the same text gives the same number on every run and machine.
    public static int HashInt(string text)
    {
        uint hash = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(text ?? string.Empty))
        {
            hash = (hash ^ b) * 16777619;
        }
        return (int)hash;
    }

    public static byte[] Md5(string text)
    {
        using (MD5 md5 = MD5.Create())
        {
            return md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }

    private static Aes CreateAes()
    {
        Aes aes = Aes.Create();
        aes.Key = GlobalSetup.DeviceIdHash;
        aes.IV = GlobalSetup.iv;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        return aes;
    }
}
