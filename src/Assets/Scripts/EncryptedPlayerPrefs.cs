/*
 * Stores each value in Unity PlayerPrefs under its own key, as base64 of a random 16-byte IV
 * followed by the AES-CBC ciphertext of "key:value". Reading reverses this and gives back the
 * value only when the decrypted text starts with the same key and a colon. Any missing,
 * undecodable or mismatched entry yields the caller's default. Ints and floats go through
 * invariant-culture strings, and skeys must be filled before any call.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

public static class EncryptedPlayerPrefs
{
    /* 암호화 키들. BalanceController.Awake() 에서 정한다. */
    public static string[] skeys = null;

    /// <summary>
    /// Chooses the passphrase by summing the key's UTF-16 code units modulo skeys.Length, then
    /// hashes it with SHA-256 into a 32-byte key. For example, "ab" sums to 195 and, with 4
    /// entries, picks index 3.
    /// </summary>
    private static Aes CreateAes(string key)
    {
        int iSum = 0;
        for (int i = 0; i < key.Length; ++i)
            iSum += key[i];

        Aes aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(skeys[iSum % skeys.Length]));
        return aes;
    }

    public static void SetString(string key, string value)
    {
        // A fresh IV on every write makes equal values store differently. It is kept in front so
        // that GetString can split it back off.
        byte[] aIV = RandomNumberGenerator.GetBytes(16);

        using (Aes aes = CreateAes(key))
        {
            // The "key:" prefix lets GetString reject plaintext that does not belong to this key.
            byte[] aCipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(key + ":" + value), aIV);

            byte[] aData = new byte[aIV.Length + aCipher.Length];
            aIV.CopyTo(aData, 0);
            aCipher.CopyTo(aData, aIV.Length);

            UnityEngine.PlayerPrefs.SetString(key, Convert.ToBase64String(aData));
        }
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string sStored = UnityEngine.PlayerPrefs.GetString(key, "");
        if (sStored.Length == 0)
            return defaultValue;

        try
        {
            byte[] aData = Convert.FromBase64String(sStored);

            using (Aes aes = CreateAes(key))
            {
                // Bytes 0 to 15 are the IV and the rest is ciphertext. Bad base64, short data or
                // wrong padding throws, and the catch below turns that into the default.
                string sPlain = Encoding.UTF8.GetString(aes.DecryptCbc(aData.AsSpan(16), aData.AsSpan(0, 16)));
                if (sPlain.StartsWith(key + ":", StringComparison.Ordinal))
                    return sPlain.Substring(key.Length + 1);
            }
        }
        catch (Exception)
        {
            /* 복호화되지 않는 값은 기본값으로 읽는다. */
        }

        return defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int iValue;
        // Falls back to defaultValue when the text is missing or is not an invariant-culture
        // integer.
        return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue) ? iValue : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        // The "R" format round-trips the float, and the invariant culture fixes the decimal
        // separator that GetFloat expects.
        SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue = 0.0f)
    {
        float fValue;
        return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : defaultValue;
    }
}
