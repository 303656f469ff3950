/*
 * Encrypts and decrypts byte arrays and strings with TripleDES, using one fixed key and
 * initialization vector held in static fields, so anything encrypted here can be decrypted here.
 * The string methods wrap the byte methods. encryptString encodes text as UTF-8, encrypts it and
 * renders the cipher bytes through CHexEncoding.getString, and decryptString reverses each of
 * these steps. Every public method turns any failure into a CryptographicException that keeps the
 * original error as its inner exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IXRIRIO.Common.Security
{
    /// <summary>
    ///     Provides methods to enrypt / decrypt strings and byte arrays
    ///     by using the TripleDES algorithm.
    /// </summary>
    public static class CTripleDesCryptography
    {
        /// <summary>
        ///     24 bytes key for TripleDES.
        /// </summary>
        private static readonly byte[] KEY = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_24_BYTES");

        /// <summary>
        ///     8 Byte initialization vector for TripleDES.
        /// </summary>
        private static readonly byte[] INITIALIZATION_VECTOR = { 0xDE, 0x11, 0xAD, 0x04, 0xBE, 0x19, 0xEF, 0x80 };

        /// <summary>
        ///     Decrypts a byte array with Triple DES encryption.
        /// </summary>
        public static byte[] decryptByteArray(byte[] a_byteArray)
        {
            try
            {
                using (MemoryStream inputStream = new MemoryStream(a_byteArray))
                {
                    // A new provider is created on each call, and its decryptor is built from the
                    // fixed KEY and INITIALIZATION_VECTOR. Input not produced by encryptByteArray
                    // can fail while the final block is read.
                    using (CryptoStream cryptoStream = new CryptoStream(inputStream, new TripleDESCryptoServiceProvider().CreateDecryptor(CTripleDesCryptography.KEY, CTripleDesCryptography.INITIALIZATION_VECTOR), CryptoStreamMode.Read))
                    {
                        // The cipher length is a large enough starting capacity, because the
                        // decrypted data is never longer than the ciphertext.
                        using (MemoryStream outputStream = new MemoryStream(a_byteArray.Length))
                        {
                            int nCount = 0;
                            byte[] nBuffer = new byte[2048];

                            // Reads 2048-byte chunks until Read returns 0, which marks the end of
                            // the decrypted data.
                            do
                            {
                                nCount = cryptoStream.Read(nBuffer, 0, nBuffer.Length);

                                if (nCount > 0)
                                {
                                    outputStream.Write(nBuffer, 0, nCount);
                                }
                            }
                            while (nCount > 0);

                            return outputStream.ToArray();
                        }
                    }
                }
            }
            catch (Exception eReason)
            {
                // Any failure, including a null input, is rethrown as CryptographicException with
                // the cause kept as its inner exception.
                throw new CryptographicException("Decryption failed!", eReason);
            }
        }

        /// <summary>
        ///     Decrypts a string with Triple DES encryption.
        /// </summary>
        public static string decryptString(string a_sourceString)
        {
            try
            {
                // The input must be the text that encryptString produces, turned back into cipher
                // bytes by CHexEncoding.getBytes.
                byte[] cipherbytes = CHexEncoding.getBytes(a_sourceString);
                return new UTF8Encoding().GetString(CTripleDesCryptography.decryptByteArray(cipherbytes));
            }
            catch (Exception eReason)
            {
                // Errors from decryptByteArray arrive here already wrapped, so they end up nested
                // two CryptographicException levels deep.
                throw new CryptographicException("Decryption failed!", eReason);
            }
        }

        /// <summary>
        ///     Encrypts a byte array with Triple DES encryption.
        /// </summary>
        public static byte[] encryptByteArray(byte[] a_byteArray)
        {
            try
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(outputStream, new TripleDESCryptoServiceProvider().CreateEncryptor(CTripleDesCryptography.KEY, CTripleDesCryptography.INITIALIZATION_VECTOR), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(a_byteArray, 0, a_byteArray.Length);
                        // FlushFinalBlock writes the last padded block; without it the output
                        // would lack that block and could not be decrypted. With the default PKCS7
                        // padding and 8-byte blocks, 5 input bytes give 8 cipher bytes and 8 input
                        // bytes give 16.
                        cryptoStream.FlushFinalBlock();
                        // The result is read while the streams are still open, after the final
                        // block has been flushed.
                        return outputStream.ToArray();
                    }
                }
            }
            catch (Exception eReason)
            {
                throw new CryptographicException("Encryption failed!", eReason);
            }
        }

        /// <summary>
        ///     Encrypts a string with Triple DES encryption.
        /// </summary>
        /// <param name="a_sourceString">
        ///     The string that shall be encrypted.
        /// </param>
        public static string encryptString(string a_sourceString)
        {
            try
            {
                // The output is the CHexEncoding text of the cipher bytes, which is the form
                // decryptString expects.
                return CHexEncoding.getString(CTripleDesCryptography.encryptByteArray(new UTF8Encoding().GetBytes(a_sourceString)));
            }
            catch (Exception eReason)
            {
                throw new CryptographicException("Encryption failed!", eReason);
            }
        }
    }
}
