/*
 * Converts strings to and from Base64 through their UTF-8 bytes; Decode throws FormatException on
 * input that isn't valid Base64.
 */
using System;
using System.Text;
 
public class Base64Encoder
{
    private static readonly Encoding encoding = Encoding.UTF8;
    // エンコード
    public static string Encode(string s)
    {
        return Convert.ToBase64String(encoding.GetBytes(s));
    }
     
    // デコード
    public static string Decode(string s)
    {
        return encoding.GetString(Convert.FromBase64String(s));
    }
}
