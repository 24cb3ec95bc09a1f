using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace AppInfo
{
    /// <summary>
    /// Information about creation and last execution of a program,
    /// including an evaluation period.
    /// 
    /// This class uses Rijndael algorithm where a password and a random
    /// salt create the underlying key. The IV and salt are written to the
    /// file unencrypted, followed by the encrypted trial data. All
    /// operations validate file integrity by checking an embedded tag and
    /// by calculating the hash of decrypted bytes (Rijndael just decrypts
    /// garbage to another garbage and does not produce "wrong key"
    /// information) and comparing this to the embedded hash.
    /// If the clock is found to be set back before the last run, the
    /// trial is reported as expired.
    /// </summary>
    public sealed class TrialInfo {

        public const int DEFAULT_EVALUATION_PERIOD_DAYS = 30;

        /// <summary>
        /// Dates and times are joined with this separator, so their culture formats must not
        /// contain it.
        /// </summary>
        private const string SEPARATOR = "|";
        
        // "evaluation" tag, used to detect if file was decrypted with right password
        private const UInt64 FC_TAG = 18158797384510146255;

        private string TrialFile {
            // Changing this name leaves existing files unread, and a new trial file is created on
            // the next check.
            get { return "Trial_" + "1.32".Replace(".","")+ ".dat"; }
        }

        private string TrialDataFilePath {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ImagingShop\" + TrialFile; }
        }

        /// <summary>
        /// Generates the password from a fixed-seed random sequence.
        /// Password is string in 32 ... 125 ASCII range
        /// </summary>
        private string Password {
            get {
                // The fixed seed yields the same 123 characters on every call. Keys for existing
                // files depend on the seed, the length and the range staying unchanged. Next(32,
                // 126) gives codes 32 to 125.
                Random r = new Random(1234);
                char[] bytes = new char[123];
                for (int i = 0; i < bytes.Length; i++) {
                    bytes[i] = (char)r.Next(32, 126);
                }
                string password = new string(bytes);
                return password;
            }
        }


        /// <summary>
        /// Creates file with trial data encrypted in it.
        /// </summary>
        /// <param name="days">Number of days for trial period</param>
        /// <returns>true if file was created</returns>
        public bool CreateTrialDataFile(int days) {            
            DateTime dtInstall = DateTime.Now;            
            // The period is stored in seconds as an int: 30 days is 2,592,000, and more than
            // 24,855 days overflows.
            return SetTrialData(dtInstall, dtInstall, days * 24 * 3600, true);
        }

        /// <summary>
        /// Checks if evaluation period has expired
        /// Creates trial data file first time program is run
        /// </summary>
        /// <param name="days_">Number of days for trial period, used when the file is created</param>
        /// <param name="daysLeft">Returns days left of trial</param>
        /// <returns>True, if trial is still valid; false if it has expired or the data cannot be read</returns>
        public bool CheckExpiration(int days_, ref int daysLeft) {
            DateTime dtInstall = DateTime.MinValue, dtRun = DateTime.MinValue;
            int totalSeconds = 0;

            // Create trial file
            //
            try {
                // Failures creating the file are ignored; the read below then fails and the trial
                // is reported invalid.
                if (!File.Exists(TrialDataFilePath)) {                    
                    CreateTrialDataFile(days_);
                }
            }
            catch { }

            // Read data, otherwise fail
            //
            if (GetTrialData(ref dtInstall, ref dtRun, ref totalSeconds) == false) {
                return false;
            }

            // Clock is definitely set back
            //
            if (DateTime.Compare(DateTime.Now, dtRun) < 0) {
                return false;
            }

            // Stored times keep whole seconds only, so a rerun within the same second is not taken
            // for a clock set back.
            dtRun = DateTime.Now;
            // The install time is kept; only the last-run time moves forward when saved below.
            TimeSpan dtSpan = dtRun.Subtract(dtInstall);

            // Check expiration
            //
            if (dtSpan.TotalSeconds > (double)totalSeconds) {
                return false;
            }

            // Save new data
            SetTrialData(dtInstall, dtRun, totalSeconds, false);

            // Output number of days left (days are calculated using total number of days, usually 30)
            //
            daysLeft = (totalSeconds / 24 / 3600) - (int)Math.Floor(dtSpan.TotalDays);
            // Example: 2,592,000 seconds is 30 days; after 4.7 days Floor gives 4, so daysLeft is
            // 26.
            return true;
        }

        /// <summary>
        /// Reads encrypted trial data from file
        /// </summary>
        /// <param name="dtInstall">Launch date</param>
        /// <param name="dtRun">Last run date</param>
        /// <param name="totalSeconds">Total evaluation period, in seconds</param>        
        /// <returns>True if data can be obtained</returns>
        private bool GetTrialData(ref DateTime dtInstall, ref DateTime dtRun, ref int totalSeconds) {
            string filePath = TrialDataFilePath;            
            if (!File.Exists(filePath)) {
                return false;
            }            
            
            // IV and salt are read from the file; the encryption key is
            // derived from the password and salt
            //
            byte[] IV = new byte[16], salt = new byte[16];
            byte[] inData = null;
            
            // Provider for Rijndael symmetric algorithm
            SymmetricAlgorithm rijn;

            // Provider for SHA-256
            HashAlgorithm sha;

            try {

                // Reading file
                //
                using (FileStream inFs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None)) {
                    // The layout is a 16-byte IV and a 16-byte salt, then the encrypted part: an
                    // Int32 length, the UInt64 tag, the data, and a 32-byte SHA-256 hash of the
                    // data.
                    inFs.Read(IV, 0, IV.Length);
                    inFs.Read(salt, 0, salt.Length);

                    rijn = CreateRijndael(Password, salt);
                    rijn.IV = IV;
                    sha = SHA256.Create();
                    using (CryptoStream rijndaelStream = new CryptoStream(inFs, rijn.CreateDecryptor(), CryptoStreamMode.Read))
                    using (CryptoStream shaStream = new CryptoStream(Stream.Null, sha, CryptoStreamMode.Write)) {
                
                        BinaryReader reader = new BinaryReader(rijndaelStream);
                        int length = reader.ReadInt32();
                        UInt64 fcTagLong = reader.ReadUInt64();

                        // The tag is checked before length is used to allocate, so a wrong key or
                        // a corrupt file usually stops here.
                        if (FC_TAG != fcTagLong) {
                            shaStream.Close(); rijndaelStream.Close(); inFs.Close();
                            return false;
                        }                
                        inData = new byte[length];
                        rijndaelStream.Read(inData,0, length);
                        shaStream.Write(inData, 0, length);
                        shaStream.Flush();
                        shaStream.Close();
                        byte[] hash = sha.Hash;

                        // HashSize is 256 bits, so 32 bytes are expected.
                        byte[] inHash = new byte[sha.HashSize/8];
                        length = rijndaelStream.Read(inHash, 0, inHash.Length);
                        if ((inHash.Length != length) || !CheckByteArrays(inHash, hash)) {
                            rijndaelStream.Close(); inFs.Close();
                            return false;
                        }
                        rijndaelStream.Close();
                    }
                    inFs.Close();
                }

                // Got bytes from file, convert them to string date values
                //
                UTF8Encoding str = new UTF8Encoding();
                string strData = new string(str.GetChars(inData));
                // Exactly five fields are expected; fewer throw and are caught as a read failure.
                string[] data = strData.Split(SEPARATOR.ToCharArray());
                // Parsing uses the current culture, matching the short date and long time strings
                // written. A culture change between runs makes this fail, and the trial is then
                // reported invalid.
                DateTime dtInstallDate = DateTime.Parse(data[0]);
                DateTime dtInstallTime = DateTime.Parse(data[1]);
                DateTime dtRunDate = DateTime.Parse(data[2]);
                DateTime dtRunTime = DateTime.Parse(data[3]);

                // Date and time come from separate fields; milliseconds are not stored.
                dtInstall = new DateTime(dtInstallDate.Year, dtInstallDate.Month, dtInstallDate.Day,
                                         dtInstallTime.Hour, dtInstallTime.Minute, dtInstallTime.Second);
                dtRun = new DateTime(dtRunDate.Year, dtRunDate.Month, dtRunDate.Day,
                                     dtRunTime.Hour, dtRunTime.Minute, dtRunTime.Second);
                totalSeconds = int.Parse(data[4]);
                str = null;

            }
            catch {
                // Any I/O, decryption or parse failure counts as unreadable data.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores encryped trial data to file
        /// </summary>
        /// <param name="dtInstall">Install date</param>
        /// <param name="dtRun">Run date</param>
        /// <param name="totalSeconds">Evaluation period, in seconds</param>
        /// <param name="create">When true, file with trial data is created</param>
        /// <returns>true if run was successful</returns>
        private bool SetTrialData(DateTime dtInstall, DateTime dtRun, int totalSeconds, bool create) {
            string filePath = TrialDataFilePath;
            // Creating requires the file to be absent and updating requires it to exist; otherwise
            // nothing is written.
            if (create == File.Exists(filePath)) {
                return false;
            }

            if (Directory.Exists(Path.GetDirectoryName(filePath)) == false) {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }
            // The field order must match the indices read in GetTrialData.
            string data = dtInstall.ToShortDateString() + SEPARATOR +
                          dtInstall.ToLongTimeString() + SEPARATOR +
                          dtRun.ToShortDateString() + SEPARATOR +
                          dtRun.ToLongTimeString()+ SEPARATOR +
                          totalSeconds.ToString();

            UTF8Encoding str = new UTF8Encoding();
            byte[] inData = str.GetBytes(data);
            str = null;

            // Create random data with crypto provider
            //
            RandomNumberGenerator rand = new RNGCryptoServiceProvider();

            // Create IV which will be stored to file unencrypted, as
            // decryption algorithm needs it to make embedded IV 
            // unique for each encryption action.
            // Salt is used to make key part of password generated with
            // PasswordDeriveBytes unique.
            //
            byte[] IV = GenerateRandomBytes(rand, 16);
            // A fresh IV and salt on every save give each save a different key and ciphertext.
            byte[] salt = GenerateRandomBytes(rand, 16);

            // Provider for Rijndael symmetric algorithm
            SymmetricAlgorithm rijn = CreateRijndael(Password, salt);
            rijn.IV = IV;

            try {

                // Now, do the crypto and storing data while reading to
                // file using three streams - one for encryption, 
                // other for cryptographic hash, and third to output to 
                // output file. First, write unencrypted random salt 
                // and IV into a file.
                //
                using (FileStream outFs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)) {
                    // IV first, then salt, the order GetTrialData reads them.
                    outFs.Write(IV, 0, IV.Length);
                    outFs.Write(salt, 0, salt.Length);

                    // Initialize hash for calculating plaintext contents
                    // hash is then appended to encrypted data as encryption 
                    // stream is written to disk
                    //
                    HashAlgorithm sha = SHA256.Create();

                    using (CryptoStream rijndaelStream = new CryptoStream(outFs, rijn.CreateEncryptor(), CryptoStreamMode.Write))
                    using (CryptoStream shaStream = new CryptoStream(Stream.Null, sha, CryptoStreamMode.Write)) {
                        BinaryWriter bw = new BinaryWriter(rijndaelStream);

                        // Length and tag precede the data, in the order GetTrialData reads them;
                        // the hash covers only the data bytes.
                        bw.Write(inData.Length);
                        bw.Write(FC_TAG);
                        rijndaelStream.Write(inData, 0, inData.Length);
                        shaStream.Write(inData, 0, inData.Length);
                        shaStream.Flush();
                        shaStream.Close();
                        byte[] hash = sha.Hash;

                        rijndaelStream.Write(hash, 0, hash.Length);
                        rijndaelStream.Flush();
                        // Closing the encrypting stream writes the final padded block.
                        rijndaelStream.Close();
                    }
                    outFs.Close();
                }

                // This runs after the streams close; if it throws, the method returns false
                // although the file is already written.
                File.SetAttributes(filePath, FileAttributes.Hidden | FileAttributes.Encrypted);

            }
            catch {                
                return false;
            }
            return true;
        }

        /// <summary>
        /// Generates random array of bytes
        /// </summary>
        /// <param name="rand">RandomNumberGenerator object</param>
        /// <param name="count">Number of bytes in array</param>
        /// <returns>Random byte[]</returns>
        private byte[] GenerateRandomBytes(RandomNumberGenerator rand, int count) {
            byte[] data = new byte[count];
            rand.GetBytes(data);
            return data;
        }

        /// <summary>
        /// Creates SymmetricAlgorithm supporting Rijndael and AES
        /// Using SHA-256, password iteration count 1000, 
        /// salt length 16 bytes, 256 bit key length,
        /// PKCS7 padding
        /// </summary>
        /// <param name="password">Password</param>
        /// <param name="salt">Salt</param>
        /// <returns>Configured provider for symmetric encryption</returns>
        private SymmetricAlgorithm CreateRijndael(string password, byte[] salt) {
            // Provider for Rijndael symmetric algorithm
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt, "SHA256", 1000);
            // The default 128-bit block matches the 16-byte IV. KeySize is set before Key, and 32
            // derived bytes give the 256-bit key.
            SymmetricAlgorithm rijn = Rijndael.Create();
            rijn.KeySize = 256;
            rijn.Key = pdb.GetBytes(32);
            rijn.Padding = PaddingMode.PKCS7;
            return rijn;
        }

        /// <summary>
        /// Check if file hash and hash embedded into file (from calculating
        /// hash from decrypted file data) match
        /// </summary>
        /// <param name="a1">First byte array</param>
        /// <param name="a2">Second byte array</param>
        /// <returns></returns>
        private bool CheckByteArrays(byte[] a1, byte[] a2) {
            // Arrays of different length never match.
            if (a1.Length != a2.Length)
                return false;

            for (int i = 0; i < a1.Length; i++) {
                if (a1[i] != a2[i]) {
                    return false;
                }
            }
            return true;
        }

        private void Flip(ref char[] code, int index1, int index2) {
            char tmp = code[index1];
            code[index1] = code[index2];
            code[index2] = tmp;
        }        
    }
}
