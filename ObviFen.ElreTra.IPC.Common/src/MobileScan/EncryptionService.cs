/*
 * Encrypts a string under a password and decrypts it back, producing a Base64 token that carries
 * its own IV, an HMAC-SHA256 tag and a UTC creation time. Both directions derive the same 64 key
 * bytes through DeriveKeys from the password and the message's random IV, so the receiver needs
 * only the password. Decrypt splits the token at fixed offsets and returns null if the timestamp
 * cannot be parsed, is five or more minutes old, or the tag does not match; only after these
 * checks does it decrypt.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace ObviFen.ElreTra.IPC.Common.MobileScan;

public static class EncryptionService
{
    public static string Encrypt(string plainText, string password)
    {
        byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

        // The round-trip "O" format of a UTC time is 28 ASCII characters, the fixed length Decrypt
        // reads back.
        byte[] timestampBytes = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("O"));

        var iv = RandomNumberGenerator.GetBytes(16); //The IV is always 16 bytes for AES-CBC
        // A fresh IV also acts as the PBKDF2 salt, so every call derives new keys.
        byte[] keys = DeriveKeys(passwordBytes, iv);

        using Aes aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        // Bytes 0–31 form the AES-256 key; bytes 32–63 are kept for the HMAC.
        aes.Key = keys[..32];
        aes.IV = iv;

        using ICryptoTransform encryptor = aes.CreateEncryptor();

        // Encrypt plaintext
        byte[] cipherBytes = encryptor.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);

        // Create HMAC
        byte[] message = new byte[timestampBytes.Length + cipherBytes.Length];
        // The tag covers timestamp and ciphertext, so changing either one makes verification fail.
        Array.Copy(timestampBytes, message, timestampBytes.Length);
        Array.Copy(cipherBytes, 0, message, timestampBytes.Length, cipherBytes.Length);

        using var hmac = new HMACSHA256(keys[32..]);
        byte[] hmacHash = hmac.ComputeHash(message);

        // Compose: [IV 16 bytes][HMAC 32 bytes][Timestamp 28 bytes][Encrypted cipher]
        byte[] finalBytes = new byte[iv.Length + hmacHash.Length + timestampBytes.Length + cipherBytes.Length];
        // Example: a 5-byte plaintext pads to one 16-byte block, giving 16+32+28+16 = 92 bytes and
        // 124 Base64 characters.
        Array.Copy(iv, finalBytes, iv.Length);
        Array.Copy(hmacHash, 0, finalBytes, iv.Length, hmacHash.Length);
        Array.Copy(timestampBytes, 0, finalBytes, iv.Length + hmacHash.Length, timestampBytes.Length);
        Array.Copy(cipherBytes, 0, finalBytes, iv.Length + hmacHash.Length + timestampBytes.Length, cipherBytes.Length);

        return Convert.ToBase64String(finalBytes);
    }

    public static string? Decrypt(string encryptedText, string password)
    {
        // Invalid Base64 throws here instead of returning null.
        byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
        byte[] passwordBytes = Encoding.UTF8.GetBytes(password);

        // Extract IV (16), HMAC (32), Timestamp (28), and Cipher
        byte[] ivBytes = new byte[16];
        byte[] hmacBytes = new byte[32];
        byte[] timestampBytes = new byte[28]; // ISO 8601 format typically 28 chars
        // Input under 76 bytes gives a negative length here, and the allocation throws rather than
        // returning null.
        byte[] cipherBytes = new byte[encryptedBytes.Length - ivBytes.Length - hmacBytes.Length - timestampBytes.Length];

        Array.Copy(encryptedBytes, 0, ivBytes, 0, ivBytes.Length);
        Array.Copy(encryptedBytes, ivBytes.Length, hmacBytes, 0, hmacBytes.Length);
        Array.Copy(encryptedBytes, ivBytes.Length + hmacBytes.Length, timestampBytes, 0, timestampBytes.Length);
        Array.Copy(encryptedBytes, ivBytes.Length + hmacBytes.Length + timestampBytes.Length, cipherBytes, 0, cipherBytes.Length);

        // Validate timestamp (e.g., not older than 5 minutes)
        string timestampStr = Encoding.UTF8.GetString(timestampBytes, 0, timestampBytes.Length);
        if (!DateTime.TryParseExact(timestampStr, "O", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var timestamp))
        {
            return null;
        }

        if (timestamp <= DateTime.UtcNow.AddMinutes(-5))
        {
            return null;
        }

        // Validate HMAC (computed over timestamp + ciphertext)
        byte[] messageToVerify = new byte[timestampBytes.Length + cipherBytes.Length];
        Array.Copy(timestampBytes, messageToVerify, timestampBytes.Length);
        Array.Copy(cipherBytes, 0, messageToVerify, timestampBytes.Length, cipherBytes.Length);

        byte[] keys = DeriveKeys(passwordBytes, ivBytes);
        using var hmac = new HMACSHA256(keys[32..]);
        byte[] computedHmac = hmac.ComputeHash(messageToVerify);
        // The comparison takes the same time wherever the bytes differ, and altered ciphertext is
        // rejected here before it reaches decryption.
        if (!CryptographicOperations.FixedTimeEquals(computedHmac, hmacBytes))
        {
            return null;
        }

        // Decrypt ciphertext
        using var aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = keys[..32];
        aes.IV = ivBytes;

        using ICryptoTransform decryptor = aes.CreateDecryptor();
        byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
        return Encoding.UTF8.GetString(plainBytes);
    }

    // The AES key (first 32 bytes) and the HMAC key (last 32) come from the password by PBKDF2, with the message's IV as salt.
    private static byte[] DeriveKeys(byte[] passwordBytes, byte[] iv)
        => Rfc2898DeriveBytes.Pbkdf2(passwordBytes, iv, 600_000, HashAlgorithmName.SHA256, 64);

}
