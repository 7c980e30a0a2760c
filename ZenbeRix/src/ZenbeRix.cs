/*
 * Supports a document-link helper by keeping one time-stamped log per job, under per-application
 * folders in the roaming application data directory. Each log has a comma-separated header line,
 * timestamped body lines and a final summary line that starts with True or False. CZenbeRix walks
 * an application's closed logs and, for each failed job, writes a profile string into the empty
 * first line of the job file named in the header; JobParser later reads that same line as its
 * registry key. EvernoteRegistry reads and writes mail and note settings under a current-user
 * registry key, passing the two password values through CryptoProvider, an RC4-style stream cipher
 * whose output is uppercase hex. VizLogger caches its lists of application folders and closed
 * logs, refreshes them on demand, and measures elapsed time on close from the last NewLog on the
 * same instance.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

#pragma warning disable 1591

namespace ZenbeRix
{
	/// <summary>
	/// Autorun Helper Assistant interface
	/// </summary>
	public class CZenbeRix : IOT4XDSFlexHelperInterface
	{
		public CZenbeRix()
		{
		}

		/// <summary>
		/// Writes the profile into the first line of the job file of each failed job whose first line is empty
		/// </summary>
		/// <param name="profile"></param>
		public void WriteLinkInfoInFailedJobs(string profile, string appName)
		{
			// A fresh logger is created on each call, so the list of log files for appName is
			// rebuilt from disk rather than taken from another instance's cache.
			VizLogger linklog = new VizLogger();
			// Counts only logs whose last line starts with True or False, so jobs that are still
			// running or were never closed are skipped; appName is used as the application folder
			// name.
			int numberOfLogFiles = linklog.GetNumberOfLogfiles(appName);
			for (int i = 0; i < numberOfLogFiles; i++)
			{
				string summary = linklog.GetLogSummary(appName, i);
				// GetSummaryStatus returns false for a False summary and also for Pending,
				// unparsable or null summaries, so all of these are treated as failed here.
				if (!linklog.GetSummaryStatus(summary))
				{
					// The header is the comma-separated line written by NewLog; index 2 is the
					// invocation argument, whose commas NewLog replaced with spaces, and it is
					// used here as the job file path. Example: header
					// "id,Name,job.txt,stamp,app.exe" gives header[2] = "job.txt".
					string[] header = linklog.GetLogHeader(appName, i).Split(',');
					try
					{
						// Headers with fewer than three fields have no job path and are left
						// alone.
						if (header.Count() > 2)
						{
							List<string> allLines = new List<string>();
							using (StreamReader reader = new StreamReader(header[2]))
							{
								string lx;
								while ((lx = reader.ReadLine()) != null)
								{
									allLines.Add(lx);
								}
							}

							if (allLines.Count > 0)
							{
								// Only an empty first line is replaced, so a job file that already
								// has a first line keeps it and is not rewritten; an empty job
								// file is also left alone.
								if (allLines[0].Length == 0)
								{
									allLines[0] = profile;
									// The updated lines go to a sibling file whose name ends in an
									// extra x, which is then copied over the original with
									// overwrite allowed, so the original is replaced only after
									// the full rewrite has been written.
									StreamWriter writer = new StreamWriter(header[2] + "x");
									for (int ix = 0; ix < allLines.Count; ix++)
									{
										writer.Write(allLines[ix]);
										// Each line ends with carriage return and line feed,
										// whatever line endings the file had when it was read.
										writer.Write((char)13);
										writer.Write((char)10);
									}

									writer.Close();
									File.Copy(header[2] + "x", header[2], true);
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Any read, write or copy failure for one job is traced, and the loop
						// moves on to the next log.
						Trace.WriteLine(ex.ToString());
					}
				}
			}
		}
	}

    /// <summary>
    /// Holds one cipher state for CryptoProvider: a 256-entry permutation plus the two stream
    /// indices x and y, which encrypt and decrypt carry from byte to byte.
    /// </summary>
    public class StateBox
    {
        public byte[] state;
        public byte x;
        public byte y;

        public StateBox()
        {
            state = new byte[256];
        }
    }

    /// <summary>
    /// RC4-style stream cipher: prepare_key builds the permutation from a key string, and each
    /// character is XORed with the next keystream byte; the encrypted text holds two hex digits per
    /// character.
    /// </summary>
    public class CryptoProvider
    {
        /// <summary>
        /// Uppercase digits indexed by nibble value; hex2ascii only maps '0'-'9' and uppercase
        /// 'A'-'F' back, so encrypted text must keep this case.
        /// </summary>
        private static char[] hexDigits = new char[16] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Separate states for the main key and the salt, so a salted Decrypt runs two independent
        /// keystreams.
        /// </summary>
        private StateBox mykey;
        private StateBox mysaltkey;
        private String thehash;

        /// <summary>
        /// Default key, used when Key is not set after construction.
        /// </summary>
        private static String hash = "<DEFAULT_CRYPTO_KEY>";
        /// <summary>
        /// When non-empty, Decrypt first removes a salt layer keyed by this string and then the
        /// main key layer; Encrypt never applies it.
        /// </summary>
        public String Salt;
        /// <summary>
        /// Write-only; replaces the key string for the next prepare_key, which Encrypt and Decrypt
        /// each call before doing their work.
        /// </summary>
        public String Key
        {
            set
            {
                thehash = value;
            }
        }

        public CryptoProvider()
        {
            mykey = new StateBox();
            mysaltkey = new StateBox();
            // This assignment is overwritten two lines below, so a new instance starts with the
            // default key and an empty salt.
            Key = "";
            Salt = "";
            thehash = hash;
        }
        private void swap_byte(ref byte n1, ref byte n2)
        {
            byte tmp;
            tmp = n1;
            n1 = n2;
            n2 = tmp;
        }

        /// <summary>
        /// Returns the value 0-15 of one hex digit; any other character, lowercase a-f included,
        /// yields 0.
        /// </summary>
        private int hex2ascii(int v)
        {
            if (v >= '0' && v <= '9')
                return (v - '0');

            if (v >= 'A' && v <= 'F')
                return (v - 'A' + 10);

            return 0;
        }

        /// <summary>
        /// RC4 key schedule: the state is reset to the identity permutation, then each position is
        /// swapped with index2 = (key char + state[counter] + index2) mod 256. Because the state is
        /// rebuilt from scratch, every Encrypt or Decrypt call restarts the keystream, so the
        /// output depends only on the key and the input.
        /// </summary>
        private void prepare_key(String hash, ref StateBox mykey)
        {
            byte index1;
            byte index2;
            short counter;
            for (counter = 0; counter < 256; counter++)
                mykey.state[counter] = (byte)counter;
            mykey.x = 0;
            mykey.y = 0;
            index1 = 0;
            index2 = 0;
            for (counter = 0; counter < 256; counter++)
            {
                index2 = (byte)((hash[index1] + mykey.state[counter] + index2) % 256);
                swap_byte(ref mykey.state[counter], ref mykey.state[index2]);
                // The loop runs 256 times, so only the first 256 key characters are used and
                // shorter keys repeat.
                index1 = (byte)((index1 + 1) % hash.Length);
            }
        }
        /// <summary>
        /// Encrypts the first buffer_len characters of inBuff and returns 2*buffer_len hex digits,
        /// advancing mykey's permutation, x and y in place.
        /// </summary>
        private String encrypt(int buffer_len, String inBuff, ref StateBox mykey)
        {
            char[] buff = new char[256];
            char[] inbuff = new char[512];
            buff.Initialize();
            inbuff.Initialize();
            buff = inBuff.ToCharArray(0, buffer_len);
            byte x;
            byte y;
            byte xorIndex;
            x = mykey.x;
            y = mykey.y;
            short counter;
            String temp;
            for (counter = 0; counter < buffer_len; counter++)
            {
                // RC4 output step: advance x, add state[x] into y, swap the two entries, and use
                // state[state[x]+state[y]] as the keystream byte.
                x = (byte)((x + 1) % 256);
                y = (byte)((mykey.state[x] + y) % 256);
                swap_byte(ref mykey.state[x], ref mykey.state[y]);
                xorIndex = (byte)((mykey.state[x] + mykey.state[y]) % 256);
                // The keystream byte is at most 255, so the XOR changes only the low byte of the
                // character.
                buff[counter] ^= (char)mykey.state[xorIndex];
                // Example: a character that becomes 0x4B after the XOR is written as '4' then 'B',
                // at positions 2*counter and 2*counter+1.
                temp = this.makeHex(buff[counter]);
                inbuff[counter << 1] = temp[0];
                inbuff[(counter << 1) + 1] = temp[1];
            }
            mykey.x = x;
            mykey.y = y;
            StringBuilder retstr = new StringBuilder(counter);
            // Copying stops at the first unused zero slot of inbuff; hex digits are never zero, so
            // all 2*buffer_len digits are copied.
            for (int i = 0; inbuff[i] != 0; i++)
                retstr.Append(inbuff[i]);
            return retstr.ToString();
        }

        /// <summary>
        /// Encodes only the low eight bits of theChar; e.g. 0x4B gives high 4 and low 11, i.e.
        /// "4B".
        /// </summary>
        private String makeHex(char theChar)
        {
            byte high = (byte)(theChar & 0xf0);
            high = (byte)(high >> 4); // shift high order to low order
            byte low = (byte)(theChar & 0x0f);
            StringBuilder retVal = new StringBuilder(2);
            retVal.Append(hexDigits[high]);
            retVal.Append(hexDigits[low]);
            return (retVal.ToString());
        }

        /// <summary>
        /// Inverse of encrypt: reads buffer_len pairs of hex digits, rebuilds each byte and XORs it
        /// with the keystream, which matches encrypt's only when mykey was freshly prepared with
        /// the same key.
        /// </summary>
        private String decrypt(int buffer_len, String inBuff, ref StateBox mykey)
        {

            char[] buff = new char[256];
            buff.Initialize();
            byte x;
            byte y;
            byte xorIndex;
            x = mykey.x;
            y = mykey.y;
            int low;
            short counter;
            int high;
            for (counter = 0; counter < buffer_len; counter++)
            {
                x = (byte)((x + 1) % 256);
                y = (byte)((mykey.state[x] + y) % 256);
                swap_byte(ref mykey.state[x], ref mykey.state[y]);
                xorIndex = (byte)((mykey.state[x] + mykey.state[y]) % 256);
                high = hex2ascii(inBuff[counter << 1]);
                low = hex2ascii(inBuff[(counter << 1) + 1]);
                // Example: the pair "4B" gives high 4 and low 11, and (4 << 4) | 11 = 75.
                buff[counter] = (char)((high << 4) | low);
                buff[counter] ^= (char)mykey.state[xorIndex];
            }
            mykey.x = x;
            mykey.y = y;
            StringBuilder retstr = new StringBuilder(counter);
            // The result stops at the first character that decrypts to zero, so a plaintext
            // containing a NUL character is cut off there.
            for (int i = 0; buff[i] != 0; i++)
                retstr.Append(buff[i]);
            return retstr.ToString();

        }
        /// <summary>
        /// Removes the salt layer first and then the key layer; each length is halved because every
        /// plaintext character takes two hex digits, so an odd trailing digit is ignored.
        /// </summary>
        public String Decrypt(String strSecret)
        {
            String tmp = strSecret;
            if (this.Salt.Length > 0)
            {
                this.prepare_key(this.Salt, ref this.mysaltkey);
                // The salt layer's output is read again as hex pairs by the key layer, so a salted
                // secret must be the hex output of salt-encrypting the key layer's hex output.
                tmp = this.decrypt(strSecret.Length / 2, strSecret, ref this.mysaltkey);
            }
            this.prepare_key(thehash, ref this.mykey);
            tmp = this.decrypt(tmp.Length / 2, tmp, ref this.mykey);
            return tmp;
        }

        /// <summary>
        /// Applies only the main key layer and ignores Salt; the result is uppercase hex, twice as
        /// long as the input.
        /// </summary>
        public String Encrypt(String strSecret)
        {
            this.prepare_key(thehash, ref this.mykey);
            return this.encrypt(strSecret.Length, strSecret, ref this.mykey);
        }
    }
    /// <summary>
    /// Reads and writes the Evernote and e-mail settings in the registry.
    /// </summary>
    public class EvernoteRegistry
    {

        /// <summary>
        /// Key string handed to CryptoProvider for both password values; changing it makes
        /// previously stored passwords decrypt to different text.
        /// </summary>
        const String kLink = "<REGISTRY_CRYPTO_KEY>";

        /// <summary>
        /// Registry value names; the boolean settings are stored as DWORD 0 or 1 and the rest as
        /// strings.
        /// </summary>
        const String kUser = "EvernoteUser";
        const String kPassword = "EvernotePassword";
        const String kPath = "EvernotePath";
        const String kGUID = "EvernotePathGUID";
        const String kTags = "EvernoteTags";
        const String kNotify = "EvernoteSendEmails";
        const String kDynamic = "EvernoteDynamicRecipients";
        const String kToList = "EvernoteToList";
        const String kFrom = "EvernoteFrom";
        const String kHost = "EvernoteHost";
        const String kEPass = "EvernoteEPassword";
        const String kPort = "EvernotePort";
        const String kSecure = "EvernoteSecure";
        const String kStrict = "EvernoteStrict";
        const String kSMTPUser = "EvernoteSMTPUser";
        const String kSMTPWIA = "EvernoteSMTPWIA";

        String regHive;
        CryptoProvider cp;
        RegistryKey rKey;

        private EvernoteRegistry()
        {
        }

        /// <summary>
        /// The Evernote Registry Helper requires the parent (autorun) regkey HKCU\Software\Velbevan\App\Helper
        /// where App is the application name and Helper is the autorun class
        /// </summary>
        /// <param name="hive"></param>
        public EvernoteRegistry(String hive)
        {
            // hive is a subkey path relative to HKEY_CURRENT_USER; the key is opened writable and
            // held for the object's lifetime.
            regHive = hive;
            cp = new CryptoProvider();
            // Salt stays empty, so Decrypt in GetPassword and GetEPass uses only the key layer,
            // matching what SetSMTPPassword writes through Encrypt.
            cp.Key = kLink;
            rKey = Registry.CurrentUser;
            // OpenSubKey returns null when the subkey does not exist, so the key must already
            // exist before any getter or setter runs.
            rKey = rKey.OpenSubKey(regHive, true);
        }

        public String GetUser()
        {
            return (String)rKey.GetValue(kUser);
        }

        public String GetPassword()
        {
            // A missing value gives an empty string, while the plain string getters return null
            // for missing values.
            String etext = (String)rKey.GetValue(kPassword);
            if (etext != null)
                return cp.Decrypt(etext);
            else
                return "";
        }

        public String GetPath()
        {
            return (String)rKey.GetValue(kPath);
        }

        public String GetPathGUID()
        {
            return (String)rKey.GetValue(kGUID);
        }

        public String GetTags()
        {
            return (String)rKey.GetValue(kTags);
        }

        public bool GetNotify()
        {
            // The value must be a DWORD: a missing value defaults to 0, and a string value makes
            // the int cast throw. Any non-zero number reads as true.
            int tmp = (int)rKey.GetValue(kNotify, 0);
            int val;
            // Parsing the int's own text always succeeds, so the result is simply whether the
            // stored number is non-zero.
            if (int.TryParse(tmp.ToString(), out val))
            {
                if (val != 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public bool GetDynamic()
        {
            // Same DWORD rule as GetNotify: missing reads as false, any non-zero number as true.
            int tmp = (int)rKey.GetValue(kDynamic, 0);
            int val;
            if (int.TryParse(tmp.ToString(), out val))
            {
                if (val != 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public String GetFrom()
        {
            return (String)rKey.GetValue(kFrom);
        }

        public String GetHost()
        {
            return (String)rKey.GetValue(kHost);
        }

        public String GetEPass()
        {
            String etext = (String)rKey.GetValue(kEPass);
            if (etext != null)
                return cp.Decrypt(etext);
            else
                return "";
        }

        public String GetPort()
        {
            return (String)rKey.GetValue(kPort);
        }

        public String GetSMTPUser()
        {
            return (String)rKey.GetValue(kSMTPUser);
        }

        public String GetToList()
        {
            return (String)rKey.GetValue(kToList);
        }

        public bool GetSMTPWIA()
        {
            // Same DWORD rule; set through SetSMPTWIA.
            int tmp = (int)rKey.GetValue(kSMTPWIA, 0);
            int val;
            if (int.TryParse(tmp.ToString(), out val))
            {
                if (val != 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public bool GetSecure()
        {
            int tmp = (int)rKey.GetValue(kSecure, 0);
            int val;
            if (int.TryParse(tmp.ToString(), out val))
            {
                if (val != 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public bool GetStrict()
        {
            int tmp = (int)rKey.GetValue(kStrict, 0);
            int val;
            if (int.TryParse(tmp.ToString(), out val))
            {
                if (val != 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public void SetStrict(bool value)
        {
            // Stored as an int, which the registry API writes as a DWORD, matching the int cast in
            // the getters.
            int val = (value) ? 1 : 0;
            rKey.SetValue(kStrict, val);
        }

        public void SetSecure(bool value)
        {
            int val = (value) ? 1 : 0;
            rKey.SetValue(kSecure, val);
        }

        public void SetSMPTWIA(bool value)
        {
            int val = (value) ? 1 : 0;
            rKey.SetValue(kSMTPWIA, val);
        }

        public void SetDynamic(bool value)
        {
            int val = (value) ? 1 : 0;
            rKey.SetValue(kDynamic, val);
        }

        public void SetNotify(bool value)
        {
            int val = (value) ? 1 : 0;
            rKey.SetValue(kNotify, val);
        }

        public void SetSMTPPassword(String value)
        {
            // Stored as uppercase hex from CryptoProvider.Encrypt, which GetEPass reverses; a null
            // value throws in Encrypt when it reads the length.
            rKey.SetValue(kEPass, cp.Encrypt(value));
        }

        public void SetSMTPUser(String value)
        {
            rKey.SetValue(kSMTPUser, value);
        }

        public void SetSMTPHost(String value)
        {
            rKey.SetValue(kHost, value);
        }

        public void SetSMTPFrom(String value)
        {
            rKey.SetValue(kFrom, value);
        }

        public void SetSMTPPort(String value)
        {
            rKey.SetValue(kPort, value);
        }

        public void SetToList(String value)
        {
            rKey.SetValue(kToList, value);
        }

    }

    /// <summary>
    /// Writes and reads the per-application job logs.
    /// </summary>
    public class VizLogger
    {
        /// <summary>
        /// Set by NewLog and read by CloseLog to compute elapsed seconds, so the same instance must
        /// open and close a log.
        /// </summary>
        private DateTime startDate;
        /// <summary>
        /// Timestamp format for both log file names and body-line prefixes; its underscores keep
        /// file names free of colons, and GetLogDate and GetLogTime turn them back into slashes and
        /// colons.
        /// </summary>
        private static String datePatt = "yyyy_MM_dd HH_mm_ss.fff";
        /// <summary>
        /// False when the application data folder could not be found; every log operation that
        /// checks it then fails early.
        /// </summary>
        private bool haveLogPath;
        private String adFolderPath;
        private String lastErrorString;
        /// <summary>
        /// Together with logDirs, caches the validated application folders found by
        /// GetNumberOfLogApps.
        /// </summary>
        private bool haveLogDirs;
        private String[] logDirs;
        /// <summary>
        /// Together with logFiles and logFilesAppID, caches the closed logs of one application;
        /// lookups refresh the cache when a different application is asked for.
        /// </summary>
        private bool haveLogFiles;
        private String logFilesAppID;
        private String[] logFiles;
        /// <summary>
        /// Set by CloseLog to whether the last closed log reported failure; LaunchLogViewer only
        /// proceeds when it is true.
        /// </summary>
        private bool bFailOnClose;

        public VizLogger()
        {
            // Make sure stuff is reset to a default state
            haveLogDirs = false;
            haveLogFiles = false;
            haveLogPath = false;
            logFilesAppID = null;
            bFailOnClose = false;
            this.lastErrorString = "OK";

            // Find out where the log folders are - %APPDATA%\Velbevan\OneTouch 4\Logs
            try
            {
                adFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                haveLogPath = true;
            }
            catch (Exception e)
            {
                this.lastErrorString = e.ToString();
                Trace.WriteLine(e.ToString());
            }
            // Add the vendor sub folder 
            adFolderPath += "\\Velbevan\\OneTouch 4\\Logs";

            // Create the logs folder if it doesn't exist
            if (!System.IO.Directory.Exists(adFolderPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(adFolderPath);
                }
                catch (Exception e)
                {
                    // Failure to create the folder is only recorded; later writes into it fail and
                    // report their own errors.
                    this.SetLastErrorString("Error creating directory: " + e.ToString());
                    Trace.WriteLine(e.ToString());
                }
            }

            // Create the readme.txt file if it doesn't exist
            if (!System.IO.File.Exists(adFolderPath + "\\readme.txt"))
            {
                try
                {
                    // The readme is written only when absent; GetNumberOfLogApps never lists it
                    // because it only scans directories.
                    using (StreamWriter sw = new StreamWriter(adFolderPath + "\\readme.txt"))
                    {
                        sw.WriteLine("This Log folder is used by OneTouch to record the status of link operations on your documents.\r\n" +
                                        "Please do not move, rename or add other files to this folder. OneTouch will automatically manage these log files for you.");
                    }
                }
                catch (Exception e)
                {
                    this.lastErrorString = e.ToString();
                    Trace.WriteLine(e.ToString());
                }
            }
        }

        // Destructor
        ~VizLogger()
        {

        }

        public String GetLastErrorString()
        {
            return this.lastErrorString;
        }
        /// <summary>
        /// Stores and traces the message; callers read it through GetLastErrorString after a null,
        /// false or zero return.
        /// </summary>
        private void SetLastErrorString(String msg)
        {
            this.lastErrorString = msg;
            Trace.WriteLine(msg);
        }

        /// <summary>
        /// Creates the application folder and its .sig file on first use, then a log named by the
        /// current time, and returns the log ID appID\timestamp that WriteLog and CloseLog take;
        /// returns null on any failure.
        /// </summary>
        public String NewLog(String appID, String AppName, String AppInvoke)
        {
            if (!haveLogPath)
            {
                this.SetLastErrorString("Cannot obtain users application data folder path.");
                return null;
            }
            // Create the appid folder if it doesn't exist
            String appFolder = adFolderPath + "\\" + appID;
            if (!System.IO.Directory.Exists(appFolder))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(appFolder);
                }
                catch (Exception e)
                {
                    this.SetLastErrorString("Error creating directory: " + e.ToString());
                    return null;
                }
                // Write an internal signature file
                try
                {
                    // The .sig file holds the application ID on its first line; GetNumberOfLogApps
                    // lists only folders whose .sig matches the folder name.
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(appFolder + "\\.sig"))
                    {
                        sw.WriteLine(appID);
                    }
                }
                catch (Exception e)
                {
                    this.SetLastErrorString("Can't create signature file: " + appFolder + "\\.sig");
                    Trace.WriteLine(e.ToString());
                    return null;
                }
            }

            String appPath;
            try
            {
                // The path of the assembly that called NewLog becomes the fifth header field,
                // which CanRetry checks and LaunchRetry starts.
                appPath = System.Reflection.Assembly.GetCallingAssembly().Location;
            }
            catch (Exception e)
            {
                this.SetLastErrorString("Can't determine path to client application.");
                Trace.WriteLine(e.ToString());
                return null;
            }

            // Create the time stamped log file
            DateTime dt = DateTime.Now;
            this.startDate = DateTime.Now;

            // The same timestamp string names the file and fills the header's fourth field.
            string logDate = dt.ToString(datePatt);
            string logFileName = logDate;

            try
            {
                // Write the header
                using (StreamWriter sw = new StreamWriter(appFolder + "\\" + logFileName + ".log"))
                {
                    // Header fields are appID, AppName, AppInvoke, timestamp and application path;
                    // commas in AppInvoke become spaces so that value stays in one field when the
                    // header is split.
                    String tmp = String.Format("{0},{1},{2},{3},{4}", appID, AppName, AppInvoke.Replace(",", " "),
                        logDate, appPath);
                    sw.WriteLine(tmp);
                    Trace.WriteLine(tmp);
                }
                // Example: appID "App" with timestamp T returns "App\T"; WriteLog and CloseLog
                // append ".log" to rebuild the file path.
                return appID + "\\" + logFileName;
            }
            catch (Exception e)
            {
                this.SetLastErrorString("Can't create log file: " + appFolder + "\\" + logFileName + ".log");
                Trace.WriteLine(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Appends a body line of the form timestamp:data to the log named by logID, as returned by
        /// NewLog.
        /// </summary>
        public bool WriteLog(String logID, String data)
        {
            if (!haveLogPath)
            {
                this.SetLastErrorString("Cannot obtain users application data folder path.");
                return false;
            }
            try
            {
                // Write the log item
                using (StreamWriter sw = new StreamWriter(adFolderPath + "\\" + logID + ".log", true))
                {
                    DateTime dt = DateTime.Now;
                    string logDate = dt.ToString(datePatt);
                    string tmp = String.Format("{0}:{1}", logDate, data);
                    sw.WriteLine(tmp);
                    Trace.WriteLine(tmp);
                }
                return true;
            }
            catch (Exception e)
            {
                this.SetLastErrorString("Can't write to log file: " + adFolderPath + "\\" + logID + ".log");
                Trace.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Appends the summary line status,pages,seconds,data, which makes the log count as closed
        /// in GetNumberOfLogfiles; bool formatting writes the status as True or False.
        /// </summary>
        public bool CloseLog(string logID, bool status, int nPages, String data)
        {
            // Recorded before the path check, so a failed close still enables LaunchLogViewer.
            bFailOnClose = !status;
            if (!haveLogPath)
            {
                this.SetLastErrorString("Cannot obtain users application data folder path.");
                return false;
            }
            try
            {
                // Write the summary
                using (StreamWriter sw = new StreamWriter(adFolderPath + "\\" + logID + ".log", true))
                {
                    DateTime dt = DateTime.Now;
                    TimeSpan ts = dt - this.startDate;
                    // Elapsed seconds use the invariant culture, so the decimal separator is a dot
                    // and cannot add a comma to the summary; 12.5 seconds is written as 12.5, not
                    // 12,5.
                    String tmp = String.Format("{0},{1},{2},{3}", status, nPages, ts.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture), data);
                    sw.WriteLine(tmp);
                    Trace.WriteLine(tmp);
                }
                return true;
            }
            catch (Exception e)
            {
                this.SetLastErrorString("Can't write to log file: " + adFolderPath + "\\" + logID + ".log");
                Trace.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Starts the viewer executable only after a failed CloseLog on this instance; appID is not
        /// used.
        /// </summary>
        public bool LaunchLogViewer(String appID)
        {
            if (!bFailOnClose)
                return false;
            // Assumes executable LinkLogViewer is in same folder as assembly
            Module[] m;
            try
            {
                m = System.Reflection.Assembly.GetExecutingAssembly().GetModules(false);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                return false;
            }

            // Assumes target is in the same path as this DLL
            string s = m[0].FullyQualifiedName;
            int i = s.LastIndexOf(Path.DirectorySeparatorChar);
            string path = s.Remove(i + 1, s.Length - i - 1);
            if (!System.IO.File.Exists(path + "LinkLogViewer.exe"))
            {
                // The search for the parent separator starts just before the last one; the
                // fallback folder is not checked, and a failed start is caught below.
                i = s.LastIndexOf(Path.DirectorySeparatorChar, i - 1);
                path = s.Remove(i + 1, s.Length - i - 1);
            }
            try
            {
                System.Diagnostics.Process.Start(path + "LinkLogViewer.exe");
            }
            catch (Exception e)
            {
                string tmp = "Unable to launch Log Viewer from " + path;
                this.SetLastErrorString(tmp);
                Trace.WriteLine(e.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the list of application folders, keeping only those whose .sig first line
        /// equals the folder name, and returns how many were kept, or zero on error.
        /// </summary>
        public int GetNumberOfLogApps()
        {
            this.haveLogDirs = false;
            if (!haveLogPath)
            {
                this.SetLastErrorString("Cannot obtain users application data folder path.");
                return 0;
            }

            if (!System.IO.Directory.Exists(adFolderPath))
            {
                this.SetLastErrorString("Cannot obtain users application data folder path.");
                return 0;
            }

            // Find the list of app directories
            try
            {

                this.logDirs = System.IO.Directory.GetDirectories(adFolderPath);
                StringCollection tmp = new StringCollection();
                foreach (String lx in this.logDirs)
                {
                    string logFolder = lx.Substring(lx.LastIndexOf(Path.DirectorySeparatorChar) + 1);

                    try
                    {
                        string appID;
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(lx + "\\.sig"))
                        {
                            appID = sr.ReadLine();
                        }
                        // A missing or unreadable .sig, or an empty one where ReadLine returns
                        // null and CompareTo throws, drops that folder silently through the catch
                        // below.
                        if (appID.CompareTo(logFolder) == 0)
                            tmp.Add(lx);
                    }
                    catch (Exception)
                    {
                    }
                }
                this.logDirs = new string[tmp.Count];
                int count = 0;
                foreach (String lx in tmp)
                {
                    this.logDirs[count++] = lx;
                }
                // Set only after a full scan; it was cleared at entry, so a failed scan makes the
                // next GetAppID scan again.
                this.haveLogDirs = true;
                return this.logDirs.Length;

            }
            catch (Exception e)
            {
                this.SetLastErrorString("Error obtaining list of log folders.");
                Trace.WriteLine(e.ToString());
                return 0;
            }

        }

        /// <summary>
        /// Returns the folder name, i.e. the application ID, at position which in the cached list,
        /// scanning first when no list is cached.
        /// </summary>
        public String GetAppID(int which)
        {
            if (!haveLogDirs && this.GetNumberOfLogApps() <= 0)
            {
                this.SetLastErrorString("Log list is empty");
                return null;
            }

            if (which >= 0 && which < this.logDirs.Length)
                return this.logDirs[which].Substring(this.logDirs[which].LastIndexOf(Path.DirectorySeparatorChar) + 1);

            this.SetLastErrorString("Index out of range.");
            return null;
        }

        /// <summary>
        /// Rebuilds the cache of closed logs for appID and returns their count; which indices in
        /// the other methods refer to this filtered list.
        /// </summary>
        public int GetNumberOfLogfiles(String appID)
        {
            this.haveLogFiles = false;
            this.logFilesAppID = null;
            if (!haveLogPath)
            {
                this.SetLastErrorString("Cannot obtain users application data folder path.");
                return 0;
            }

            if (!haveLogDirs && this.GetNumberOfLogApps() <= 0)
            {
                this.SetLastErrorString("Log list is empty");
                return 0;
            }

            if (!System.IO.Directory.Exists(adFolderPath + "\\" + appID))
            {
                this.SetLastErrorString("Non existent log folder path.");
                return 0;
            }

            // Find the list of log files
            try
            {
                // The wildcard matches names shaped like the datePatt timestamp followed by .log,
                // so readme and .sig files are not picked up.
                this.logFiles = System.IO.Directory.GetFiles(adFolderPath + "\\" + appID, "????_??_?? ??_??_??.???.log");
                StringCollection tmp = new StringCollection();
                foreach (String lx in this.logFiles)
                {
                    // Check for completion- parse file, check if last line is boolean
                    try
                    {
                        string line;
                        string last = null;
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(lx))
                        {
                            while ((line = sr.ReadLine()) != null)
                            {
                                last = line;
                            }
                        }
                        if (last != null)
                        {
                            // Keeps only logs whose last line begins with True or False, i.e.
                            // those closed by CloseLog; an open log ends with a body line starting
                            // with a timestamp digit and is skipped.
                            if (last.StartsWith("True") || last.StartsWith("False"))
                                tmp.Add(lx);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                this.logFiles = new string[tmp.Count];
                int count = 0;
                foreach (String lx in tmp)
                {
                    this.logFiles[count++] = lx;
                }
                this.haveLogFiles = true;
                // Records which application the cache belongs to; the lookup methods compare it
                // with their appID before reusing the list.
                this.logFilesAppID = appID;
                return this.logFiles.Length;
            }
            catch (Exception e)
            {
                this.SetLastErrorString("Error obtaining list of log files.");
                Trace.WriteLine(e.ToString());
                return 0;
            }

        }

        public String GetLogPath(String appID, int which)
        {
            // Reuses the cached list only when it belongs to appID, otherwise rescans and returns
            // null if no closed logs exist.
            if (!haveLogFiles || !appID.Equals(this.logFilesAppID))
            {
                if (this.GetNumberOfLogfiles(appID) <= 0)
                {
                    return null;
                }
            }

            if (which >= 0 && which < this.logFiles.Length)
            {
                string logFile = this.logFiles[which];
                string logFileName = logFile.Substring(logFile.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                // Drops only the final .log and keeps the milliseconds; the result is the
                // timestamp name that GetLogDate and GetLogTime parse.
                return logFileName.Remove(logFileName.LastIndexOf("."));
            }

            this.SetLastErrorString("Index out of range.");
            return null;
        }

        public String GetLogFullPath(String appID, int which)
        {
            if (!haveLogFiles || !appID.Equals(this.logFilesAppID))
            {
                if (this.GetNumberOfLogfiles(appID) <= 0)
                {
                    return null;
                }
            }
            if (which >= 0 && which < this.logFiles.Length)
                return this.logFiles[which];

            this.SetLastErrorString("Index out of range.");
            return null;
        }

        /// <summary>
        /// Returns the first line, i.e. the header written by NewLog.
        /// </summary>
        public String GetLogHeader(String appID, int which)
        {
            if (!haveLogFiles || !appID.Equals(this.logFilesAppID))
            {
                if (this.GetNumberOfLogfiles(appID) <= 0)
                {
                    return null;
                }
            }
            if (which >= 0 && which < this.logFiles.Length)
            {
                try
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(this.logFiles[which]))
                    {

                        string nextLine;
                        nextLine = sr.ReadLine();
                        return nextLine;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
                this.SetLastErrorString("Error reading log file");
                return null;
            }
            this.SetLastErrorString("Index out of range");
            return null;
        }

        /// <summary>
        /// Returns the lines between the header and the summary, each followed by CRLF, by holding
        /// each line back one iteration so the last line is never added. Example: lines H, A, B, S
        /// give "A\r\nB\r\n"; lines H, S give an empty string.
        /// </summary>
        public String GetLogBody(String appID, int which)
        {
            if (!haveLogFiles || !appID.Equals(this.logFilesAppID))
            {
                if (this.GetNumberOfLogfiles(appID) <= 0)
                {
                    return null;
                }
            }
            if (which >= 0 && which < this.logFiles.Length)
            {
                string nextLine;
                string lastLine = null;
                string ret = "";
                bool crlf = false;
                bool bFirst = true;

                try
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(this.logFiles[which]))
                    {
                        while ((nextLine = sr.ReadLine()) != null)
                        {
                            if (lastLine != null)
                                ret += lastLine;
                            if (crlf)
                                ret += "\r\n";
                            if (!bFirst)
                            {
                                lastLine = nextLine;
                                crlf = true;
                            }
                            bFirst = false;
                        }
                    }
                    return ret;
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
                this.SetLastErrorString("Error reading log file");
                return null;
            }
            this.SetLastErrorString("Index out of range");
            return null;
        }

        /// <summary>
        /// Returns the last line as the summary, or null when the file has fewer than two lines,
        /// since a lone line is only the header.
        /// </summary>
        public String GetLogSummary(String appID, int which)
        {
            if (!haveLogFiles || !appID.Equals(this.logFilesAppID))
            {
                if (this.GetNumberOfLogfiles(appID) <= 0)
                {
                    return null;
                }
            }
            if (which >= 0 && which < this.logFiles.Length)
            {
                string nextLine;
                int lineCount = 0;
                String lastLine;

                lastLine = null;

                try
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(this.logFiles[which]))
                    {
                        while ((nextLine = sr.ReadLine()) != null)
                        {
                            lastLine = nextLine;
                            lineCount++;
                        }
                    }
                    if (lineCount < 2)
                    {
                        return null;
                    }
                    return lastLine;
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
                this.SetLastErrorString("Error reading log file");
                return null;
            }
            this.SetLastErrorString("Index out of range");
            return null;
        }

        /// <summary>
        /// A log can be retried when its status is not True and both the recorded application path
        /// and the invocation file still exist.
        /// </summary>
        public bool CanRetry(String appID, int which)
        {
            if (this.GetSummaryStatus(this.GetLogSummary(appID, which)) == false)
            {
                String header = this.GetLogHeader(appID, which);
                if (header == null)
                    return false;

                String logAppInvoke = this.GetHeaderAppInvoke(header);
                if (System.IO.File.Exists(this.GetHeaderAppPath(header)) && System.IO.File.Exists(logAppInvoke))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Header parsers split into at most five parts, so commas inside the final path stay in
        /// it; empty fields are removed, so a header with an empty field yields fewer than five
        /// parts and null.
        /// </summary>
        public String GetHeaderAppID(String header)
        {
            String[] del = { "," };
            String[] hdr = header.Split(del, 5, StringSplitOptions.RemoveEmptyEntries);
            if (hdr.Length >= 5)
                return hdr[0];
            this.SetLastErrorString("Error parsing log file header");
            return null;
        }

        public String GetHeaderAppName(String header)
        {
            String[] del = { "," };
            String[] hdr = header.Split(del, 5, StringSplitOptions.RemoveEmptyEntries);
            if (hdr.Length >= 5)
                return hdr[1];
            this.SetLastErrorString("Error parsing log file header");
            return null;
        }

        public String GetHeaderAppInvoke(String header)
        {
            String[] del = { "," };
            String[] hdr = header.Split(del, 5, StringSplitOptions.RemoveEmptyEntries);
            if (hdr.Length >= 5)
                return hdr[2];
            this.SetLastErrorString("Error parsing log file header");
            return null;
        }

        public String GetHeaderAppTimestamp(String header)
        {
            String[] del = { "," };
            String[] hdr = header.Split(del, 5, StringSplitOptions.RemoveEmptyEntries);
            if (hdr.Length >= 5)
                return hdr[3];
            this.SetLastErrorString("Error parsing log file header");
            return null;
        }

        public String GetHeaderAppPath(String header)
        {
            String[] del = { "," };
            String[] hdr = header.Split(del, 5, StringSplitOptions.RemoveEmptyEntries);
            if (hdr.Length >= 5)
                return hdr[4];
            this.SetLastErrorString("Error parsing log file header");
            return null;
        }

        /// <summary>
        /// Turns a name from GetLogPath back into a date by splitting at the first space and
        /// turning the date part's underscores into slashes.
        /// </summary>
        public String GetLogDate(String logName)
        {
            String[] del = { " " };
            String[] items = logName.Split(del, 2, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 2)
                return items[0].Replace("_", "/");
            this.SetLastErrorString("Error parsing log file name.");
            return null;
        }

        /// <summary>
        /// Time part after the first space, with underscores turned into colons and the dot before
        /// the milliseconds kept.
        /// </summary>
        public String GetLogTime(String logName)
        {
            String[] del = { " " };
            String[] items = logName.Split(del, 2, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 2)
                return items[1].Replace("_", ":");
            this.SetLastErrorString("Error parsing log file name.");
            return null;
        }

        /// <summary>
        /// Only a summary starting with True counts as success; False, Pending, null and anything
        /// else return false, and the last two also record an error.
        /// </summary>
        public bool GetSummaryStatus(String summary)
        {
            if (summary == null)
            {
                this.SetLastErrorString("Error parsing log file status.");
                return false;
            }
            if (summary.StartsWith("True"))
                return true;
            if (summary.StartsWith("False"))
                return false;
            if (summary.StartsWith("Pending"))
                return false;
            this.SetLastErrorString("Error parsing log file status.");
            return false;
        }

        /// <summary>
        /// Summary parsers split into at most four parts, so commas inside the comment stay in it.
        /// Empty parts are removed, so a summary such as True,3,1.5, written with empty data gives
        /// three parts and the error path.
        /// </summary>
        public int GetSummaryPages(String summary)
        {
            String[] del = { "," };
            String[] items = summary.Split(del, 4, StringSplitOptions.RemoveEmptyEntries);
            // Int32.Parse throws on a non-numeric page field, and this method does not catch it.
            if (items.Length == 4)
                return Int32.Parse(items[1]);
            this.SetLastErrorString("Error parsing log file summary.");
            return 0;
        }

        public int GetSummaryElapsedSeconds(String summary)
        {
            String[] del = { "," };
            String[] items = summary.Split(del, 4, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 4)
                return (int)Double.Parse(items[2], System.Globalization.CultureInfo.InvariantCulture);
            this.SetLastErrorString("Error parsing log file summary.");
            return 0;
        }

        public String GetSummaryComment(String summary)
        {
            String[] del = { "," };
            String[] items = summary.Split(del, 4, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 4)
                return items[3];

            this.SetLastErrorString("Error parsing log file summary. No Comment was supplied.");
            // Returns fixed text instead of null, so callers can show it directly.
            return @"Unknown: Missing Summary Comment";
        }

        /// <summary>
        /// Deletes the failed log, then restarts the recorded application with the invocation path
        /// as its argument, returning false when either file is missing.
        /// </summary>
        public bool LaunchRetry(String appID, int which)
        {
            String logFullPath = this.GetLogFullPath(appID, which);
            String header = this.GetLogHeader(appID, which);
            String logAppInvoke = this.GetHeaderAppInvoke(header);
            String logAppPath = this.GetHeaderAppPath(header);

            if (System.IO.File.Exists(logAppPath) && System.IO.File.Exists(logAppInvoke))
            {
                System.IO.File.Delete(logFullPath);
                // The invocation path is wrapped in quotes so that a path with spaces arrives as
                // one argument.
                System.Diagnostics.Process.Start(logAppPath, "\"" + logAppInvoke + "\"");
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Reads a job file: the first line becomes regKey and every following line is one image file
    /// entry, in file order; CZenbeRix fills that first line with a profile when it is empty.
    /// </summary>
    public class JobParser
    {
        string jobFile;
        public string regKey;
        public List<String> imageFiles;
        private JobParser()
        {

        }

        public JobParser(string file)
        {
            jobFile = file;
            // The file is read completely and closed within the constructor; a missing file makes
            // the constructor throw.
            using (System.IO.StreamReader sr = new System.IO.StreamReader(file))
            {
                regKey = sr.ReadLine();
                imageFiles = new List<string>();
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    imageFiles.Add(line);
                }
            }
        }
    }
}
