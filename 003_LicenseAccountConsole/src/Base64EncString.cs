using System;
using System.Text;

namespace LicenseAccountConsole
{
	/// <summary>
	/// Keeps a plain string and exposes it as Base64 of an interleaved byte array, where plain
	/// bytes sit between random filler bytes.
	/// </summary>
	internal class Base64EncString
	{
		// Member variables.
		private string plainValue;

    public Base64EncString()
    {}
    public Base64EncString(string pPlainValue)
    {
      plainValue = pPlainValue;
    }
		public string PlainValue
		{
			get { return plainValue; }
			set { plainValue = value; }
		}
    public string B64Value
    {
      // An empty PlainValue yields null here, not an empty string.
      get { return Encrypt(plainValue); }
      set { plainValue = Decrypt(value); }
    }
    #region ----------------------- Encrypt ---------------------------
    public static string Encrypt(string stPlainValue)
    {
      // Convert the plain text value to a B64 encoded value.

      // Convert stPlainValue to a character array.
      byte[] bytePlainValue;
      // Unicode is UTF-16LE, so each character gives two bytes: "ab" gives 4 bytes.
      bytePlainValue = System.Text.Encoding.Unicode.GetBytes(stPlainValue);

      int iPlainValueLength;
      iPlainValueLength = bytePlainValue.Length;
      if (iPlainValueLength == 0)
      {
        return null;
      }

      // Create the temporary array that will become the B64 string.
      // This array is twice to size of the number of characters in stPlainValue plus 2.
      int iPaddedLength;
      // For 4 plain bytes this is 10: filler at 0, 1, 3, 5, 7 and 9, plain bytes at 2, 4, 6 and 8.
      iPaddedLength = (iPlainValueLength * 2) + 2;
      byte[] B64EncArray = new byte[iPaddedLength];

      // Get the current time to use as a seed value.
      int tick;
      // Two calls within the same tick get the same filler bytes.
      tick = Environment.TickCount;

      // Create a random number generator using the current time as the seed value.
      System.Random rand;
      rand = new System.Random(tick);

      // Fill the temporary array with random characters.
      rand.NextBytes(B64EncArray);

      // Move the original characters into every other byte of the temporary array.
      int iIndex;
      for (iIndex = 0; iIndex < iPlainValueLength; iIndex++)
      {
        B64EncArray[(2 + (iIndex * 2))] = bytePlainValue[iIndex];
      }

      string B64Value;
      B64Value = System.Convert.ToBase64String(B64EncArray);

      return B64Value;
    }
    #endregion --------------------------------------------------------

    #region ----------------------- Decrypt ---------------------------
    public static string Decrypt(string stB64Value)
    {
      // Convert the B64 value to a plain text value.

      // Convert the encoded 64 string to an array of chars. 
      byte[] bytEncVal;
      bytEncVal = System.Convert.FromBase64String(stB64Value);

      // If the array is zero return a blank string to the caller.
      int iOrigLen;
      iOrigLen = bytEncVal.Length;
      if (bytEncVal.Length == 0)
      {
        return string.Empty;
      }

      // Create an array of chars to hold the decoded characters.
      int iNewLen;
      // Reverses the length rule in Encrypt: 10 decoded bytes give (10 - 2) / 2 = 4 plain bytes.
      iNewLen = (iOrigLen - 2) / 2;
      byte[] bytT;
      bytT = new byte[iNewLen];

      // Extract the characters from bytEncVal, every other 
      // byte starting at 2.
      int iIndex;
      for (iIndex = 0; iIndex < iNewLen; iIndex++)
      {
        bytT[iIndex] = bytEncVal[2 + (iIndex * 2)];
      }
      // Convert the charaacter array to a string.
      string stPlainValue;
      stPlainValue = System.Text.Encoding.Unicode.GetString(bytT);

      return stPlainValue;
    }
    #endregion --------------------------------------------------------

  }
}
