using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System.IO;

// Example of Rijndael encryption
//
// Note: Change the key and iv to something secure and random when using this class
public class HelloEncryption
{
    private byte[] key;
    private byte[] iv;

    /// <summary>
    /// Setup encryption key.
    /// Key only needs to be set once. Once set, it can be shared.
    /// </summary>
    /// <param name="key">Must be ASCII characters</param>
    /// <param name="iv">Must be ASCII characters</param>
    public HelloEncryption(string key, string iv)
    {
        this.key = Encoding.ASCII.GetBytes(key);
        this.iv = Encoding.ASCII.GetBytes(iv);
    }

    /// <summary>
    /// Encrypt string.
    /// </summary>
    /// <param name="stringToEncrypt">ASCII (preferred) or UTF-8 encoded</param>
    public string Encrypt(string stringToEncrypt)
    {
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(stringToEncrypt);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Padding = PaddingMode.PKCS7;
        rDel.Mode = CipherMode.ECB; 
        rDel.KeySize = 256; // 128 if you want simplified encryption
        rDel.BlockSize = 256;

        ICryptoTransform cTransform = rDel.CreateEncryptor(this.key, this.iv);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, cTransform, CryptoStreamMode.Write);
        cs.Write(toEncryptArray, 0, toEncryptArray.Length);
        cs.FlushFinalBlock();
        byte[] resultArray = ms.ToArray();
        return System.Convert.ToBase64String(resultArray);
    }

    /// <summary>
    /// Decrypt string
    /// </summary>
    /// <param name="stringToDecrypt">Base64 String</param>
    /// <returns>UTF-8 decoded string</returns>
    public string Decrypt(string stringToDecrypt)
    {
        if (stringToDecrypt.Length == 0)
        {
            return string.Empty;
        }

        byte[] toEncryptArray = System.Convert.FromBase64String(stringToDecrypt);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Padding = PaddingMode.PKCS7;
        rDel.Mode = CipherMode.ECB;
        rDel.KeySize = 256; // 128 if you want simplified encryption
        rDel.BlockSize = 256;

        ICryptoTransform cTransform = rDel.CreateDecryptor(this.key, this.iv);
        MemoryStream ms = new MemoryStream(toEncryptArray);
        CryptoStream cs = new CryptoStream(ms, cTransform, CryptoStreamMode.Read);
        byte[] resultArray = new byte[toEncryptArray.Length];
        int bytesRead = cs.Read(resultArray, 0, resultArray.Length);
        return Encoding.UTF8.GetString(resultArray, 0, bytesRead);
    }

}
