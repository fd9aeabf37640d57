/*
 * Base class for data kept in one file per save ID under StandardPaths.SaveDataDirectory,
 * optionally encrypted. Subclasses implement ParseData to read the file's text and WriteDefaults
 * to reset their state. Save serializes the data and passes the text to SaveData. Load reads the
 * file and, when locked, decrypts it, falling back to defaults when the file is missing,
 * undecryptable or unparsable. A file that fails to decrypt is first copied to a backup, so its
 * contents survive a later save of the defaults.
 */
using System.Text;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;

namespace DorlaVia.Saving
{
    public abstract class ADataStorage : ISavableObject
    {
        private readonly string _filePath;

        /// <summary>
        /// True when a non-empty kluc was given; loading and saving then both go through _crypt.
        /// </summary>
        private readonly bool _locked;
        protected string UniqueSaveID;
        private Crypt<AesManaged> _crypt;

        protected bool SaveFileExists { get; private set; }
        protected bool FileDecrypted { get; private set; }

        protected ADataStorage(string uniqueSaveID, string kluc)
        {
            UniqueSaveID = uniqueSaveID;
            _filePath = GetFilePath(uniqueSaveID);
            _locked = !string.IsNullOrEmpty(kluc);
            if (_locked)
            {
                // The key interleaves the device's unique identifier with kluc (see AddStrings).
                // The same kluc therefore gives a different key on a device with a different
                // identifier.
                var key = SystemInfo.deviceUniqueIdentifier;
                key = AddStrings(key, kluc);

                _crypt = new Crypt<AesManaged>(key, _salt, 128, 2);
            }
        }

        private static string GetFilePath(string uniqueSaveID)
        {
            return string.Format("{0}/{1}.dat", StandardPaths.SaveDataDirectory, uniqueSaveID);
        }

        /// <summary>
        /// Returns false only when decryption fails. A missing file, or false from ParseData, still
        /// returns true after WriteDefaults, and SaveFileExists tells these two cases apart.
        /// </summary>
        public bool Load()
        {
            bool result;
            if (File.Exists(_filePath))
            {
                SaveFileExists = true;
                using (FileStream file = new FileStream(_filePath, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader reader = new StreamReader(file))
                    {
                        string str = reader.ReadToEnd();
                        if (_locked)
                        {
                            FileDecrypted = _crypt.Decrypt(str, out str);
                            if (!FileDecrypted)
                            {
                                Debug.LogErrorFormat("Unable to Decrypt file {0}", _filePath);
                                //create backup of the file
                                string backupExtension = ".bkp";
                                // Backup names drop the 4-character .dat extension. For Dir/x.dat
                                // it tries Dir/x.bkp, then Dir/x_2.bkp, Dir/x_3.bkp and so on
                                // until it finds a free name.
                                string fileWithoutExtension = _filePath.Substring(0, _filePath.Length - 4);
                                int backupNumber = 2;
                                string path = fileWithoutExtension + backupExtension;
                                fileWithoutExtension = fileWithoutExtension + "_";
                                while (System.IO.File.Exists(path))
                                {
                                    path = fileWithoutExtension + backupNumber + backupExtension;
                                    backupNumber++;
                                }
                                System.IO.File.Copy(_filePath, path);
                                WriteDefaults();

                                return false;
                            }
                        }
                        result = ParseData(str);
                    }
                }
            }
            else
            {
                SaveFileExists = false;
                result = false;
            }
            if (!result)
            {
                WriteDefaults();
            }
            return true;
        }

        /// <summary>
        /// FileMode.Create replaces any existing file, so each save writes the whole content.
        /// </summary>
        protected void SaveData(string data)
        {
            if (_locked)
            {
                data = _crypt.Encrypt(data);
            }
            using (FileStream fs = new FileStream(_filePath, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(data);
                    sw.Flush();
                    fs.Flush();
                }
            }
        }

        /// <summary>
        /// Removes the file and resets state, so the next Load finds no file and keeps the
        /// defaults.
        /// </summary>
        public void DeleteData()
        {
            System.IO.File.Delete(_filePath);
            WriteDefaults();
        }

        public static void DeleteSaveFile(string uniqueSaveID)
        {
            System.IO.File.Delete(GetFilePath(uniqueSaveID));
        }

        /// <summary>
        /// Interleaves the characters and appends the longer string's tail once the shorter one
        /// runs out: "abc" and "XY" give "aXbYc".
        /// </summary>
        private string AddStrings(string s1, string s2)
        {
            var sb = new StringBuilder(); ;
            var l = Mathf.Max(s1.Length, s2.Length);
            for (var i = 0; i < l; i++)
            {
                if (i < s1.Length)
                    sb.Append(s1[i]);
                if (i < s2.Length)
                    sb.Append(s2[i]);
            }
            return sb.ToString();
        }

        static byte[] _salt = new byte[]
        {
                0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07,
                0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F
        };

        protected abstract bool ParseData(string data);

        public abstract void WriteDefaults();

        public abstract bool Save();
    }
}
