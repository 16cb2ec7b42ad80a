/*
 * Provides AES key wrap and unwrap plus HMAC helpers for the DNP code. KeyWrap cuts its input into
 * 8-byte blocks and makes six passes. Each step encrypts a 16-byte pair of the running register
 * and one block with single-block ECB AES through Encrypt, and mixes a step counter into the
 * register. KeyUnwrap runs the same steps backwards with Decrypt and accepts the result only when
 * the register ends equal to the initial constant. Encrypt, Decrypt and the DNPMACAlgorithm
 * methods each build a fresh cipher or HMAC object, clear it afterwards, and return null after
 * writing any exception to debug output.
 */
namespace DALLEVIK.SCL.DNP {
    using System;
    using System.Diagnostics;
    using System.Security.Cryptography;
    using System.Collections.Generic;

    public sealed class DNPAESEncryptorDecryptor {
        /// <summary>
        /// Starting register for KeyWrap and the value KeyUnwrap checks against. Both rely on it
        /// staying 8 bytes and unchanged.
        /// </summary>
        private static byte[] m_IV;

        static DNPAESEncryptorDecryptor() {
            m_IV = new byte[] { 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6 };
        }

        /// <summary>
        /// Returns the final register followed by the transformed blocks, which makes it 8 bytes
        /// longer than the zero-padded input.
        /// </summary>
        public static byte[] KeyWrap(byte[] plainText, byte[] Key) {
            byte[] block = new byte[16];
            byte[] register = new byte[8];
            int blockCount = plainText.Length / 8;
            int remainder = plainText.Length % 8;
            // Input that is not a multiple of 8 is padded with zeros. For example, 20 bytes have a
            // remainder of 4, become 24 bytes in 3 blocks, and give a 32-byte result. KeyUnwrap
            // returns those pad zeros as part of its output.
            if (remainder != 0) {
                blockCount++;
                byte[] padded = new byte[plainText.Length - remainder + 8];
                plainText.CopyTo(padded, 0);
                plainText = padded;
            }

            List<byte[]> blocks = new List<byte[]>(blockCount);
            for (int i = 0; i < blockCount; i++) {
                byte[] item = new byte[8];
                Array.Copy(plainText, i * 8, item, 0, 8);
                blocks.Add(item);
            }

            m_IV.CopyTo(register, 0);
            // Each step encrypts register‖block. The first 8 output bytes become the new register
            // and the last 8 replace the block.
            for (int round = 0; round < 6; round++) {
                for (int i = 0; i < blockCount; i++) {
                    register.CopyTo(block, 0);
                    blocks[i].CopyTo(block, 8);
                    byte[] encrypted = Encrypt(block, Key);
                    Array.Copy(encrypted, 0, register, 0, 8);
                    // The step counter runs from 1 to 6×blockCount. With 2 blocks, round 0 block 0
                    // gives 1 and round 5 block 1 gives 2×5+1+1 = 12. Only its low 8 bits are
                    // XORed into the register's last byte.
                    register[7] ^= (byte)(blockCount * round + i + 1);
                    Array.Copy(encrypted, 8, blocks[i], 0, 8);
                }
            }

            byte[] result = new byte[blockCount * 8 + 8];
            register.CopyTo(result, 0);
            for (int i = 0; i < blockCount; i++) {
                blocks[i].CopyTo(result, 8 + i * 8);
            }
            return result;
        }

        /// <summary>
        /// Expects the output of KeyWrap: the register, then blockCount 8-byte blocks, so 24 bytes
        /// give 2 blocks. It returns null when the integrity check fails.
        /// </summary>
        public static byte[] KeyUnwrap(byte[] cipherText, byte[] Key) {
            byte[] block = new byte[16];
            int blockCount = cipherText.Length / 8 - 1;
            byte[] register = new byte[8];
            Array.Copy(cipherText, 0, register, 0, 8);

            List<byte[]> blocks = new List<byte[]>(blockCount);
            for (int i = 0; i < blockCount; i++) {
                byte[] item = new byte[8];
                Array.Copy(cipherText, 8 + i * 8, item, 0, 8);
                blocks.Add(item);
            }

            // Visits rounds and blocks in the reverse of KeyWrap's order. The counter is XORed out
            // before decrypting, mirroring the XOR that KeyWrap applies after encrypting.
            for (int round = 5; round >= 0; round--) {
                for (int i = blockCount - 1; i >= 0; i--) {
                    register[7] ^= (byte)(blockCount * round + i + 1);
                    register.CopyTo(block, 0);
                    blocks[i].CopyTo(block, 8);
                    byte[] decrypted = Decrypt(block, Key);
                    Array.Copy(decrypted, 0, register, 0, 8);
                    Array.Copy(decrypted, 8, blocks[i], 0, 8);
                }
            }

            if (register.Length != m_IV.Length) {
                return null;
            }
            // A wrong key or altered data leaves the register different from the starting
            // constant, and the data is then rejected.
            for (int i = 0; i < m_IV.Length; i++) {
                if (register[i] != m_IV[i]) {
                    return null;
                }
            }

            byte[] result = new byte[blockCount * 8];
            for (int i = 0; i < blockCount; i++) {
                blocks[i].CopyTo(result, i * 8);
            }
            return result;
        }

        /// <summary>
        /// Uses ECB with zero padding, with the key used as given. Returns null if the key or
        /// transform is refused.
        /// </summary>
        public static byte[] Encrypt(byte[] plainText, byte[] Key) {
            RijndaelManaged aes = null;
            byte[] result = null;
            try {
                aes = new RijndaelManaged();
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.Zeros;
                aes.Key = Key;
                ICryptoTransform encryptor = aes.CreateEncryptor();
                // Longer input is padded to a multiple of 16 and encrypted one block at a time.
                // The last block goes through TransformFinalBlock. If the transform cannot handle
                // several blocks, result stays null.
                if (plainText.Length > 16) {
                    if (encryptor.CanTransformMultipleBlocks) {
                        int remainder = plainText.Length % 16;
                        if (remainder != 0) {
                            byte[] padded = new byte[plainText.Length - remainder + 16];
                            plainText.CopyTo(padded, 0);
                            plainText = padded;
                        }
                        result = new byte[plainText.Length];
                        int offset = 0;
                        while (plainText.Length - offset > 16) {
                            offset += encryptor.TransformBlock(plainText, offset, 16, result, offset);
                        }
                        encryptor.TransformFinalBlock(plainText, offset, plainText.Length - offset).CopyTo(result, offset);
                    }
                } else {
                    // Input of 16 bytes or fewer is encrypted in one call. KeyWrap always takes
                    // this path, with its 16-byte pairs.
                    result = encryptor.TransformFinalBlock(plainText, 0, plainText.Length);
                }
            } catch (Exception ex) {
                Debug.WriteLine("DNPAESEncryptorDecryptor::Encrypt" + ex.Message);
            } finally {
                if (aes != null) {
                    aes.Clear();
                }
            }
            return result;
        }

        /// <summary>
        /// With no padding, the input must be a whole number of 16-byte blocks. Otherwise the
        /// transform throws and the method returns null.
        /// </summary>
        public static byte[] Decrypt(byte[] cipherText, byte[] Key) {
            RijndaelManaged aes = null;
            byte[] result = null;
            try {
                aes = new RijndaelManaged();
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = Key;
                result = aes.CreateDecryptor().TransformFinalBlock(cipherText, 0, cipherText.Length);
            } catch (Exception ex) {
                Debug.WriteLine("DNPAESEncryptorDecryptor::Decrypt" + ex.Message);
            } finally {
                if (aes != null) {
                    aes.Clear();
                }
            }
            return result;
        }

        private static string convertByteArrayToHexString(byte[] data) {
            const string hexDigits = "0123456789ABCDEF";
            string result = "";
            for (int i = 0; i < data.Length; i++) {
                result = result + hexDigits[data[i] >> 4];
                result = result + hexDigits[data[i] & 0x0F] + " ";
            }
            return result;
        }
    }

    public sealed class DNPMACAlgorithm {
        /// <summary>
        /// Returns the 20-byte HMAC-SHA1 of plainText keyed by Key, or null after logging an
        /// exception.
        /// </summary>
        public static byte[] SHA1(byte[] plainText, byte[] Key) {
            HMACSHA1 hmac = null;
            byte[] result = null;
            try {
                hmac = new HMACSHA1(Key);
                result = hmac.ComputeHash(plainText);
            } catch (Exception ex) {
                Debug.WriteLine("DNPMACAlgorithm::SHA1" + ex.Message);
            } finally {
                if (hmac != null) {
                    hmac.Clear();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the 32-byte HMAC-SHA256 of plainText keyed by Key, or null after logging an
        /// exception.
        /// </summary>
        public static byte[] SHA256(byte[] plainText, byte[] Key) {
            HMACSHA256 hmac = null;
            byte[] result = null;
            try {
                hmac = new HMACSHA256(Key);
                result = hmac.ComputeHash(plainText);
            } catch (Exception ex) {
                Debug.WriteLine("DNPMACAlgorithm::SHA256" + ex.Message);
            } finally {
                if (hmac != null) {
                    hmac.Clear();
                }
            }
            return result;
        }
    }
}
