/*
 * Holds shared helpers: a salted MD5 hex digest of a string, and a test of whether a layer mask
 * includes a given layer.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Utilities
{
    public static string moneyVerifyField = "2sQtVhi5L4";
    public static string carListStrVerifyField = "lX6Me0eLTV";
    public static string playerCarVerifyField = "Uhkqe1jhJi";

    public static int randomNumber = 822601;
    public static string randomString = "pRcbIZElHl";

    public static string Md5Sum(string strToEncrypt)
    {
        // The static randomString is appended to the input before it is hashed.
        strToEncrypt = strToEncrypt + randomString + string.Empty;
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hashed bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // ToString drops leading zeros, so byte 0x0A gives "a" and the padding makes it "0a",
            // which keeps 32 hex characters for 16 bytes.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    public static bool IsMaskContainsLayer(this LayerMask mask, int layer)
    {
        // Layer 8, for example, tests bit 256 of the mask.
        return (mask.value & (1 << layer)) == (1 << layer);
    }
}
