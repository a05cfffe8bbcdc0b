/*
 * Converts text to and from Base64 through UTF-8 bytes, so Base64Decode(Base64Encode(s)) returns
 * s.
 */
using System;
using System.Text;

namespace Z_Notifier.Classes
{
    class Base64Utils
    {
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            // Input that is not valid Base64 throws FormatException to the caller.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
