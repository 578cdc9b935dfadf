/*
 * Persists login tokens as files under one storage directory, one file for the remember-me slot
 * and one for the application-session slot. A token is serialized to JSON, encoded as UTF-8 and
 * encrypted with Windows DPAPI for the current user before it is written; reading reverses those
 * steps. Most public methods catch exceptions and keep the exception text in LastError instead of
 * throwing. The private helpers do the file and crypto work.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Symenex.DocumentAnalysis.AnalysisClient.Authorization
{
    public class LocalTokenManagement : ILocalTokenManagement
    {
        private const string RememberMeStoreName = "RM_Store.dat";
        private const string ApplicationSessionStoreName = "AS_Store.dat";
        /// <summary>
        /// Passed as the optional entropy to both Protect and Unprotect; data protected with one
        /// entropy value cannot be unprotected with another, so both calls must use this same
        /// array.
        /// </summary>
        private readonly byte[] _aditionalEntropy = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

        public LocalTokenManagement(string storageDirectory)
        {
            StorageDirectory = storageDirectory;
        }

        private string StorageDirectory { get; }

        /// <summary>
        /// Holds the text of the last caught exception; a later successful call does not clear it.
        /// </summary>
        public string LastError { get; private set; }

        public void StoreRememberMeToken(StoredToken token)
        {
            try
            {
                StoreToken(token, RememberMeStoreName);
            }
            catch (Exception e)
            {
                LastError = e.ToString();
            }
        }

        public void StoreApplicationSessionToken(StoredToken token)
        {
            try
            {
                StoreToken(token, ApplicationSessionStoreName);
            }
            catch (Exception e)
            {
                LastError = e.ToString();
            }
        }

        /// <summary>
        /// The remember-me file is tried first, so when both files exist its token wins. ReadToken
        /// yields null for a missing or unreadable file, which lets the session file be tried next.
        /// </summary>
        public StoredToken GetAnyStoredToken()
        {
            try
            {
                return ReadToken(RememberMeStoreName) ?? ReadToken(ApplicationSessionStoreName);
            }
            catch (Exception e)
            {
                LastError = e.ToString();
            }

            return null;
        }

        public void RemoveAllTokens()
        {
            RemoveStorageFile(RememberMeStoreName);
            RemoveStorageFile(ApplicationSessionStoreName);
        }

        public void RemoveRememberMeToken()
        {
            try
            {
                RemoveStorageFile(RememberMeStoreName);
            }
            catch (Exception e)
            {
                LastError = e.ToString();
            }
        }

        public void RemoveApplicationSessionToken()
        {
            try
            {
                RemoveStorageFile(ApplicationSessionStoreName);
            }
            catch (Exception e)
            {
                LastError = e.ToString();
            }
        }

        /// <summary>
        /// DataProtectionScope.CurrentUser ties the file to the Windows account that wrote it; when
        /// another account reads it, Unprotect fails.
        /// </summary>
        private void StoreToken(StoredToken token, string storeName)
        {
            byte[] cryptoData = ProtectedData.Protect(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(token)),
                _aditionalEntropy,
                DataProtectionScope.CurrentUser);

            WriteStorageFile(storeName, cryptoData);
        }

        /// <summary>
        /// Any failure, such as a missing file, a file protected by another account, or text that
        /// is not valid JSON, is swallowed and returns null.
        /// </summary>
        private StoredToken ReadToken(string storeName)
        {
            StoredToken token = null;

            try
            {
                var fileData = ReadStorageFile(storeName);

                if (fileData != null)
                {
                    var decrypted = ProtectedData.Unprotect(fileData, _aditionalEntropy, DataProtectionScope.CurrentUser);

                    token = JsonConvert.DeserializeObject<StoredToken>(Encoding.UTF8.GetString(decrypted));
                }
            }
            catch (Exception)
            {
            }

            return token;
        }

        /// <summary>
        /// The directory is created only when asked, which writes and deletes do and reads do not;
        /// a read from a missing directory just finds no file.
        /// </summary>
        private string StorageFilePath(string fileName, bool create = false)
        {
            string dirPath = StorageDirectory;

            if (create && !Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            dirPath = Path.Combine(dirPath, fileName);

            return dirPath;
        }

        private byte[] ReadStorageFile(string fileName)
        {
            byte[] fileData = null;
            var path = StorageFilePath(fileName);

            if (File.Exists(path))
            {
                fileData = File.ReadAllBytes(path);
            }

            return fileData;
        }

        private void WriteStorageFile(string fileName, byte[] data)
        {
            File.WriteAllBytes(StorageFilePath(fileName, true), data);
        }

        private void RemoveStorageFile(string fileName)
        {
            // Creating the directory first keeps File.Delete from throwing
            // DirectoryNotFoundException; a missing file in an existing directory is not an error
            // for File.Delete.
            File.Delete(StorageFilePath(fileName, true));
        }
    }
}
