/*
 * Writes any serializable object to a file as binary-serialized, Rijndael-encrypted data and reads
 * it back. Both methods build the cipher from the same static key and IV, so a file loads only
 * with the pair it was written with.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace HUM_FileIO
{
    public static class Func
    {
        /// <summary>
        /// Key and IV must each encode in UTF-8 to 16 bytes, matching the 128-bit key and default
        /// block size, or the assignments throw.
        /// </summary>
        static string Key = "PLACEHOLDER_KEY!";
        static string IV = "PLACEHOLDER_IV!!";

        public static bool SaveField<T>(string path, T cls)
        {
            BinaryFormatter m_Bin = new BinaryFormatter();
            RijndaelManaged m_Enc = new RijndaelManaged();
            m_Enc.KeySize = 128;
            m_Enc.Key = Encoding.UTF8.GetBytes(Key);
            m_Enc.IV = Encoding.UTF8.GetBytes(IV);
            ICryptoTransform m_Ict = m_Enc.CreateEncryptor(m_Enc.Key, m_Enc.IV);
            using (Stream st = File.Create(path))
            {
                // Disposing the CryptoStream first writes the final padded block before the file
                // closes.
                using (CryptoStream cs = new CryptoStream(st, m_Ict, CryptoStreamMode.Write))
                {
                    m_Bin.Serialize(cs, cls);
                }
            }
            // Returns true on every completed save; failures surface as exceptions.
            return true;
        }


        public static bool LoadFiled<T>(string Path, ref T cls) where T : new()
        {
            // If the file is missing, this leaves cls as a fresh T when it was null, and the
            // method returns false.
            if (cls == null) cls = new T();
            if (!File.Exists(Path)) return false;
            BinaryFormatter m_Bin = new BinaryFormatter();
            RijndaelManaged m_Enc = new RijndaelManaged();
            m_Enc.KeySize = 128;
            m_Enc.Key = Encoding.UTF8.GetBytes(Key);
            m_Enc.IV = Encoding.UTF8.GetBytes(IV);
            ICryptoTransform m_Ict = m_Enc.CreateDecryptor(m_Enc.Key, m_Enc.IV);
            using (Stream st = File.Open(Path, FileMode.Open))
            {
                using (CryptoStream cs = new CryptoStream(st, m_Ict, CryptoStreamMode.Read))
                {
                    // Replaces cls entirely; a different key or a damaged file throws while
                    // decrypting.
                    cls = (T)m_Bin.Deserialize(cs);
                }
            }
            return true;
        }
    }
}
