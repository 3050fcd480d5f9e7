/*
 * Hides a string inside Base64 text and recovers it. Encrypt places the string's UTF-16 bytes at
 * every other position of a random-filled buffer, starting at offset 2, then Base64-encodes the
 * buffer; Decrypt reads those positions back. PlainValue holds the text, and B64Value converts on
 * every get or set.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI
{
    class Base64EncString
    {
        private string plainValue = null;

        public Base64EncString()
        {
        }

        public Base64EncString(string pPlainValue)
        {
            plainValue = pPlainValue;
        }

        public string PlainValue
        {
            get
            {
                return plainValue;
            }
            set
            {
                plainValue = value;
            }
        }

        public string B64Value
        {
            get
            {
                return Encrypt(plainValue);
            }
            set
            {
                plainValue = Decrypt(value);
            }
        }

        /// <summary>
        /// For "A", UTF-16 gives 2 bytes, so the buffer is 2*2+2 = 6 bytes. The plain bytes go to
        /// offsets 2 and 4, and offsets 0, 1, 3 and 5 keep filler seeded from TickCount, so the
        /// same text can encode differently on each call. An empty string returns null rather than
        /// text.
        /// </summary>
        public static string Encrypt(string stPlainValue)
        {
            byte[] plainBytes = Encoding.Unicode.GetBytes(stPlainValue);
            int plainBytesLen = plainBytes.Length;

            if (plainBytesLen == 0)
            {
                return null;
            }

            int encryptedBytesLen = (plainBytesLen * 2) + 2;
            byte[] encryptedBytes = new byte[encryptedBytesLen];

            int seedVal = Environment.TickCount;

            Random randomNumber = new Random(seedVal);

            randomNumber.NextBytes(encryptedBytes);

            for (int i = 0; i < plainBytesLen; i++)
            {
                encryptedBytes[2 + (i * 2)] = plainBytes[i];
            }

            return System.Convert.ToBase64String(encryptedBytes);
        }

        public static string Decrypt(string stB64Value)
        {
            byte[] convertedBytes = System.Convert.FromBase64String(stB64Value);

            int convertedBytesLen = convertedBytes.Length;

            if (convertedBytes.Length == 0)
            {
                return string.Empty;
            }

            // Reverses the Encrypt layout: a 6-byte buffer gives (6-2)/2 = 2 plain bytes, read
            // from offsets 2 and 4.
            int plainBytesLen = (convertedBytesLen - 2) / 2;

            byte[] plainBytes = new byte[plainBytesLen];

            int index;
            for (index = 0; index < plainBytesLen; index++)
            {
                plainBytes[index] = convertedBytes[2 + (index * 2)];
            }

            return Encoding.Unicode.GetString(plainBytes);
        }
    }
}
