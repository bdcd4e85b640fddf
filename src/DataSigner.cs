using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Signs and checks data, and encrypts the save file. Signatures are lowercase hex HMACs over the
/// UTF-8 bytes of the text: HMAC-SHA256 with the server key for backend files and their index,
/// HMAC-SHA256 with the time key for the server time, and HMAC-SHA1 (old save file) or
/// HMAC-SHA256 (cloud saves) with the save key for the player's own data.
/// </summary>
public class DataSigner
{
    private static DataSigner _Instance = null;
    public static DataSigner Instance {
        get {
            if (_Instance == null) {
                _Instance = new DataSigner();
            }
            return _Instance;
        }
    }

    public enum KeyPurpose
    {
        Server,
        Time
    }

    private const string _ServerKeyText = "MaxAxe.Backend.SigningKey.v5";
    private const string _TimeKeyText = "MaxAxe.Time.SigningKey.v1";
    private const string _SaveKeyText = "MaxAxe.Save.SigningKey.v1";

    private readonly byte[] _ServerKey;
    private readonly byte[] _TimeKey;
    private readonly byte[] _SaveKey;

    private DataSigner()
    {
        _ServerKey = Encoding.UTF8.GetBytes(_ServerKeyText);
        _TimeKey = Encoding.UTF8.GetBytes(_TimeKeyText);
        _SaveKey = Encoding.UTF8.GetBytes(_SaveKeyText);
    }

    public void EnsureLoaded()
    {
        // Method exists purely to make sure accessing this singleton loads the instance
    }

    /// <summary>
    /// Signature of the old save file, written on its first line.
    /// </summary>
    public string GetHMAC1ForData(string inData)
    {
        return Sign(new HMACSHA1(_SaveKey), inData);
    }

    /// <summary>
    /// Signature of a cloud save; every device of the player computes the same one for the same data.
    /// </summary>
    public string GetHMAC256ForData(string inData)
    {
        return Sign(new HMACSHA256(_SaveKey), inData);
    }

    /// <summary>
    /// True only when inSignature is the hex HMAC-SHA256 of inData under the key of inPurpose. Hex
    /// case does not matter. A missing or malformed signature is invalid.
    /// </summary>
    public bool IsSignatureValid(string inData, string inSignature, KeyPurpose inPurpose)
    {
        if (inData == null || string.IsNullOrEmpty(inSignature))
        {
            return false;
        }

        byte[] key = (inPurpose == KeyPurpose.Time) ? _TimeKey : _ServerKey;
        return string.Equals(Sign(new HMACSHA256(key), inData), inSignature, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// AES-256-CBC with PKCS7 padding; the AES key and IV are derived from inKey. Safe to call from a
    /// worker thread.
    /// </summary>
    public byte[] EncryptStringToBytes(string inPlainText, byte[] inKey)
    {
        byte[] plainBytes = Encoding.UTF8.GetBytes(inPlainText);
        using (ICryptoTransform encryptor = CreateAes(inKey).CreateEncryptor())
        {
            return encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
        }
    }

    /// <summary>
    /// Reverses EncryptStringToBytes. Data that was not encrypted with the same key gives null (the
    /// caller then keeps its defaults) rather than throwing.
    /// </summary>
    public string DecryptBytesToString(byte[] inCipherText, byte[] inKey)
    {
        try
        {
            using (ICryptoTransform decryptor = CreateAes(inKey).CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(inCipherText, 0, inCipherText.Length));
            }
        }
        catch (CryptographicException e)
        {
            Debug.LogError("DataSigner: could not decrypt data: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// AES in CBC mode with PKCS7 padding. The AES key is the SHA-256 of inKey, and the IV the first
    /// 16 bytes of the SHA-256 of that key, so a key of any length gives the same pair every time.
    /// </summary>
    private static Aes CreateAes(byte[] inKey)
    {
        Aes aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        using (SHA256 sha = SHA256.Create())
        {
            aes.Key = sha.ComputeHash(inKey);
            byte[] iv = new byte[16];
            Array.Copy(sha.ComputeHash(aes.Key), iv, iv.Length);
            aes.IV = iv;
        }
        return aes;
    }

    /// <summary>
    /// The lowercase hex HMAC of the UTF-8 bytes of inData.
    /// </summary>
    private static string Sign(HMAC inHmac, string inData)
    {
        using (inHmac)
        {
            return BitConverter.ToString(inHmac.ComputeHash(Encoding.UTF8.GetBytes(inData))).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
