/*
 * Turns strings into Base64 cipher text and back again with a fixed key and IV. Encrypt and
 * Decrypt each build their cipher from InitRijndael, so they stay symmetric only while they share
 * those settings. Changing Key, IV, mode or padding makes text encrypted earlier unreadable.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class Crypt
{
    private const string Key = "AAAAAAAAAAAAAAAAAAAAAA==";

    private const string IV = "AAAAAAAAAAAAAAAAAAAAAA==";

    /// <summary>
    /// AES-128 CBC with zero padding; Decrypt drops the trailing NUL characters that the padding
    /// leaves when the plain text is not a multiple of 16 bytes.
    /// </summary>
    public static string Encrypt(string text)
    {
        RijndaelManaged rijndael = InitRijndael();
        ICryptoTransform encryptor = rijndael.CreateEncryptor();

        byte[] textBytes = Encoding.UTF8.GetBytes(text);
        byte[] encryptedBytes = encryptor.TransformFinalBlock(textBytes, 0, textBytes.Length);
        encryptor.Dispose();

        return Convert.ToBase64String(encryptedBytes);
    }

    public static string Decrypt(string text)
    {
        RijndaelManaged rijndael = InitRijndael();
        ICryptoTransform decryptor = rijndael.CreateDecryptor();

        // Throws FormatException when the input is not Base64. With zero padding, the decoded
        // length must be a whole number of 16-byte blocks, or TransformFinalBlock throws.
        byte[] textBytes = Convert.FromBase64String(text);
        byte[] decryptedBytes = decryptor.TransformFinalBlock(textBytes, 0, textBytes.Length);
        decryptor.Dispose();

        return Encoding.UTF8.GetString(decryptedBytes).TrimEnd('\0');
    }

    private static RijndaelManaged InitRijndael()
    {
        RijndaelManaged rijndael = new RijndaelManaged();
        rijndael.KeySize = 128;
        rijndael.BlockSize = 128;
        rijndael.Mode = CipherMode.CBC;
        rijndael.Padding = PaddingMode.Zeros;
        // Key and IV must decode to 16 bytes to match the 128-bit key and block sizes.
        rijndael.Key = Convert.FromBase64String(Key);
        rijndael.IV = Convert.FromBase64String(IV);
        return rijndael;
    }
}
