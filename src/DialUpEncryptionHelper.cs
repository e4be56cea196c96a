/*
 * Encrypts strings to Base64 text and decrypts them back into a SecureString, using
 * RijndaelManaged with its default CBC mode and PKCS7 padding and the instance's fixed key and IV.
 * Null or empty input returns an empty string or an empty SecureString.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Tormera.Core;

namespace Tormera.Communications 
{
	internal class DialUpEncryptionHelper
	{
		// Placeholder key material; supply the real 32-byte key.
		private readonly byte[] EncryptionKey = new byte[32];

		// Placeholder initialization vector; supply the real 16-byte IV.
		private readonly byte[] EncryptionIV = new byte[16];

		#region Public Methods

		public string Encrypt(string value)
		{
			var result = string.Empty;

			if (!string.IsNullOrEmpty(value))
			{
				var cryptoServiceProvider = new RijndaelManaged {Key = EncryptionKey, IV = EncryptionIV};

				// ASCII encoding turns characters outside the 0–127 range into '?', so such text
				// does not come back unchanged.
				var toEncrypt = Encoding.ASCII.GetBytes(value);
				byte[] encrypted = cryptoServiceProvider.CreateEncryptor().TransformFinalBlock(toEncrypt, 0, toEncrypt.Length);
				result = Convert.ToBase64String(encrypted);
			}

			return result;
		}

		public SecureString Decrypt(string value)
		{
			var result = new SecureString();

			if (!string.IsNullOrEmpty(value))
			{
				var cryptoServiceProvider = new RijndaelManaged { Key = EncryptionKey, IV = EncryptionIV };

				// Throws FormatException if the input is not valid Base64.
				var toDecrypt = Convert.FromBase64String(value);
				byte[] encrypted = cryptoServiceProvider.CreateDecryptor().TransformFinalBlock(toDecrypt, 0, toDecrypt.Length);
				result = Encoding.ASCII.GetString(encrypted).ConvertToSecureString();
			}

			return result;
		}
		#endregion
	}
}
