/*
 * Holds one content key request, tied to a media session, a content id, a header table and a UPnP
 * media device, and turns a freshly generated symmetric key into a copy wrapped with that device's
 * RSA public key. The constructor assigns a new GUID as request id, and that id alone drives
 * Equals and GetHashCode. SetAlgorithm is the central step: it creates a key for the chosen
 * cipher, reads a stored, Rijndael-encrypted public key for the device's location from
 * SettingsStore, decrypts and parses it through DecryptPublicKey, then RSA-encrypts the content
 * key. GetEncryptedKeyText exposes that result as Base64, and the remaining members are plain
 * accessors.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Security3;
using MediaDeviceControl;
using WelsaRio;
using WelsaRio.Util;
using HtkJSeBvm6As3dyZ716;
using MediaSession = WelsaRio.Plugin.SharedMediaFileInfo;
using ResourceStrings;
using Diagnostics3;

namespace KeyExchange
{
	/// <summary>
	/// Request for a content key that is exchanged with a media device.
	/// </summary>
	internal class ContentKeyRequest
	{
		#region Variables
		/// <summary>
		/// Media session of the request.
		///</summary>
		private MediaSession session;
		
		/// <summary>
		/// Content id.
		///</summary>
		private string contentId;
		
		/// <summary>
		/// Headers of the request.
		///</summary>
		private System.Collections.Hashtable headers;
	
		/// <summary>
		/// Id of the request.
		///</summary>
		private string requestId;

		/// <summary>
		/// Expiry time.
		///</summary>
		private long expiresAt;

		/// <summary>
		/// Server url.
		///</summary>
		private string serverUrl;

		/// <summary>
		/// Certificate url.
		///</summary>
		private string certificateUrl;

		/// <summary>
		/// Cipher of the content key.
		///</summary>
		private AccessLevel algorithm;

        /// <summary>
        /// Media device that provides the public key.
        ///</summary>
        private UpnpMediaDevice server;

        /// <summary>
        /// Content key.
        ///</summary>
        internal byte[] ContentKey;
		
		/// <summary>
		/// Content key encrypted with the device's public key.
		///</summary>
		private byte[] encryptedKey;

        /// <summary>
        /// Timestamp.
        ///</summary>
        private long timestamp;

        /// <summary>
        /// The media format.
        /// </summary>
        private WelsaRio.MediaFormat format;
		#endregion

		#region Constructors
        /// <summary>
        /// Gives every new request its own GUID string as id and starts the format at Unknown;
        /// algorithm, ContentKey and encryptedKey keep their defaults until SetAlgorithm or
        /// SetContentKey runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ContentKeyRequest(MediaSession mediaSession, string id, Hashtable headerTable, UpnpMediaDevice device)
		{
            session = mediaSession;
            contentId = id;
            headers = headerTable;
            Guid guid = Guid.NewGuid();
            requestId = guid.ToString();
            server = device;
            format = WelsaRio.MediaFormat.Unknown;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Media session of the request.
		///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public MediaSession GetSession()
		{
			return session;
		}

		/// <summary>
		/// Content id.
		///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetContentId(string value)
		{
			contentId = value;
		}
		
		/// <summary>
		/// Content id.
		///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public string GetContentId()
		{
			return contentId;
		}
		
		/// <summary>
		/// Headers of the request.
		///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public Hashtable GetHeaders()
		{
			return headers;
		}

		/// <summary>
		/// Cipher of the content key.
		///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal AccessLevel GetAlgorithm()
		{
			return algorithm;
		}

		/// <summary>
		/// Sets the cipher, creates a content key for it and encrypts that key with the device's public key.
		///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void SetAlgorithm(AccessLevel value)
		{
            string data;
            RSAPublicKey rSAPublicKey;
            CspParameters parameters;
            RSACryptoServiceProvider rSACryptoServiceProvider;
            RSAParameters rSAParameters;
            byte[] buffer;

            algorithm = value;
            // Each branch keeps the random key that a new provider instance generates: 24 bytes
            // for TripleDES, 8 bytes for DES and 32 bytes for RijndaelManaged at its default
            // 256-bit key size.
            if (value == AccessLevel.TripleDES)
            {
                ContentKey = new TripleDESCryptoServiceProvider().Key;
            }
            else if (value == AccessLevel.DES)
            {
                ContentKey = new DESCryptoServiceProvider().Key;
            }
            else if (value == AccessLevel.AES)
            {
                ContentKey = new RijndaelManaged().Key;
            }

            // For any other cipher value ContentKey is not touched, so this returns only when no
            // key was ever set; a key from SetContentKey or an earlier call would be wrapped again
            // below.
            if (ContentKey == null)
            {
                return;
            }

            try
            {
                // Looks up a stored byte array under a key built from a string table entry plus
                // the device location; when nothing is stored, the method returns and encryptedKey
                // keeps its previous value, which is null on a fresh request.
                buffer = SettingsStore.cepwVbIUyk<byte[]>(StringTable.Get(88138) + server.GetLocation(), StringTable.Get(88188), null, false);
                if (buffer == null)
                {
                    return;
                }
                // The same location string also feeds the decryption key, so a stored blob only
                // decrypts with the location it was saved under.
                data = DecryptPublicKey(buffer, server.GetLocation());
                rSAPublicKey = RSAPublicKey.ParsePublicKey(data);
                // Provider type 1 is the RSA full provider type, used here with a named key
                // container; only the device's modulus and exponent are imported, so this provider
                // can encrypt but not decrypt.
                parameters = new CspParameters(1, StringTable.Get(88220));
                rSACryptoServiceProvider = new RSACryptoServiceProvider(parameters);
                rSAParameters = new RSAParameters();
                rSAParameters.Modulus = rSAPublicKey.Modulus;
                rSAParameters.Exponent = rSAPublicKey.Exponent;
                rSACryptoServiceProvider.ImportParameters(rSAParameters);
                // Passing true selects OAEP padding, so the device must use OAEP with its private
                // key to recover ContentKey.
                encryptedKey = rSACryptoServiceProvider.Encrypt(ContentKey, true);
            }
            catch (CryptographicException ex)
            {
                // Only cryptographic failures are caught and logged, leaving encryptedKey
                // unchanged; other exceptions, such as one from a null server, reach the caller.
                LogExA(StringTable.Get(88302) + ex.ToString());
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal byte[] GetContentKey()
        {
            // Returns the same array object that the public ContentKey field holds, so changes to
            // it affect this request.
            return ContentKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal void SetContentKey(byte[] value)
        {
            // Replaces the key without wrapping it again; encryptedKey still holds the previously
            // wrapped key until SetAlgorithm runs.
            ContentKey = value;
        }

        /// <summary>
        /// Timestamp.
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal long GetTimestamp()
        {
            return timestamp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal void SetTimestamp(long value)
        {
            timestamp = value;
        }

        /// <summary>
        /// Media device.
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal UpnpMediaDevice GetServer()
        {
            return server;
        }

        /// <summary>
        /// The media format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal MediaFormat GetFormat()
        {
            return format;
        }

        /// <summary>
        /// The media format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal void SetFormat(MediaFormat value)
        {
            format = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal string GetEncryptedKeyText()
		{
			// Null until SetAlgorithm has stored RSA output, otherwise that output as Base64 text.
			if(encryptedKey != null)
			{
				return Convert.ToBase64String(encryptedKey);
			}
			return null;
		}

		/// <summary>
		/// Decrypts the stored key blob with RijndaelManaged in its default CBC mode with padding.
		/// The fixed 16-byte prefix serves as the IV and as the first 16 bytes of the key, followed
		/// by the ASCII bytes of the location without its first character. A location of 17
		/// characters gives 16 + 16 = 32 key bytes; one whose length leads to an unsupported key
		/// size makes CreateDecryptor throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string DecryptPublicKey(object e, object g)
		{
            try
            {
                byte[] keyPrefix = new byte[]{0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00,
					0x00
				};
                // Drops the first character of the location; an empty location throws here and
                // ends in the catch below.
                byte[] suffix = Encoding.ASCII.GetBytes(((string)g).Substring(1));
                byte[] array = new byte[keyPrefix.Length + suffix.Length];
                Array.Copy(keyPrefix, 0, array, 0, keyPrefix.Length);
                Array.Copy(suffix, 0, array, keyPrefix.Length, suffix.Length);
                // Sized to the ciphertext length, which is enough because removing padding only
                // shortens the plaintext.
                byte[] array2 = new byte[((byte[])e).Length];
                int num;
                using (MemoryStream memoryStream = new MemoryStream((byte[])e))
                {
                    using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateDecryptor(array, keyPrefix), CryptoStreamMode.Read))
                        {
                            // num records how many bytes this single Read delivered, and only that
                            // many bytes are turned into the returned ASCII text.
                            num = cryptoStream.Read(array2, 0, array2.Length);
                        }
                    }
                }
                return Encoding.ASCII.GetString(array2, 0, num);
            }
            catch (Exception ex)
            {
                // Any failure, including a bad key size or bad padding, is logged and turned into
                // an empty string instead of an exception.
                LogExA(StringTable.Get(88344) + ex.Message);
                return string.Empty;
            }
		}

		/// <summary>
		/// Adds its own string table prefix in front of the message, which callers have already
		/// prefixed, before it goes to LogWriter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void LogExA(object e)
		{
            LogWriter.Write(StringTable.Get(88402) + (string)e);
		}
		#endregion
		
		#region Id
		/// <summary>
		/// Id of the request.
		///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public string GetRequestId()
		{
			return requestId;
		}

		/// <summary>
		/// See above.
		///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetRequestId(string value)
		{
			// Changing the id also changes this request's equality and hash code, so do it before
			// the request is stored in a hashtable.
			requestId = value;
		}

		/// <summary>
		/// Expiry time.
		///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public long GetExpiresAt()
		{
			return expiresAt;
		}

		/// <summary>
		/// See above.
		///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetExpiresAt(long value)
		{
			expiresAt = value;
		}
		#endregion

		#region Other members
		/// <summary>
		/// Server url.
		///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetServerUrl(string value)
		{
			serverUrl = value;
		}

		/// <summary>
		/// Server url.
		///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public string GetServerUrl()
		{
			return serverUrl;
		}

        /// <summary>
        /// Certificate url.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetCertificateUrl(string value)
        {
            certificateUrl = value;
        }

        /// <summary>
        /// Certificate url.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string GetCertificateUrl()
        {
            return certificateUrl;
        }
        #endregion

        #region Overridable functions

        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="e">object</param>
        /// <returns>true if equals, otherwise false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object e)
        {
            // Two requests are equal when their request ids match, whatever their keys or
            // sessions; any other object type falls back to reference equality.
            if (e == null)
            {
                return false;
            }
            if (!(e is ContentKeyRequest))
            {
                return base.Equals(e);
            }
            ContentKeyRequest other = (ContentKeyRequest)e;
            return requestId.Equals(other.GetRequestId());
        }

        /// <summary>
        /// Hash code.
        /// </summary>
        /// <returns>hash code</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Hashes the same request id that Equals compares, keeping both consistent for
            // hashtable use.
            return requestId.GetHashCode();
        }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns>string value</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Wraps the request id between two string table entries.
            return StringTable.Get(70542) + requestId.ToString() + StringTable.Get(16840);
        }
        #endregion
    }
}
