using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Utils
{
    // Resources/locales.txt lists the locales, one a line; Resources/<locale>.txt holds its
    // key=value lines.
    private static Dictionary<string, string> localeStrings;
    private static string currentLocaleName;

    /// <summary>
    /// The session id stands for the password: the same name and password always give the same
    /// id, so a login matches the account registered with them.
    /// </summary>
    public static string GenerateSessionID(string username, string password)
    {
        return MD5Cipher(username + ":" + password);
    }

    public static string MD5Cipher(string text)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    public static void SetLocale(string name)
    {
        Dictionary<string, string> strings = new Dictionary<string, string>();
        foreach (string line in ReadResourceLines(name))
        {
            int separator = line.IndexOf('=');
            if (separator > 0)
            {
                strings[line.Substring(0, separator)] = line.Substring(separator + 1);
            }
        }
        localeStrings = strings;
        currentLocaleName = name;
    }

    /// <summary>
    /// A key the locale lacks is shown as the key itself.
    /// </summary>
    public static string GetLocaleString(string key)
    {
        if (localeStrings == null)
        {
            SetLocale(GetLocaleNames()[0]);
        }
        string value;
        return localeStrings.TryGetValue(key, out value) ? value : key;
    }

    public static string[] GetLocaleNames()
    {
        return ReadResourceLines("locales");
    }

    public static string GetCurrentLocaleName()
    {
        return currentLocaleName;
    }

    public static string CurrencyFormat(float value)
    {
        return (value < 0 ? "-$" : "$") + Math.Abs(value).ToString("N2", CultureInfo.InvariantCulture);
    }

    public static bool IsValidEmail(string email)
    {
        return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    private static string[] ReadResourceLines(string name)
    {
        TextAsset asset = (TextAsset)Resources.Load(name);
        return asset.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }
}
