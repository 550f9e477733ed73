/*
 * Keeps the per-code tables of chart periods a user may pick and the default period for each code,
 * and reads and writes those defaults as a text string of "code:multiplier:minutes" entries joined
 * by '|'. The static constructor fills both tables, then serializes the defaults into
 * Utils.SettingsPath. GetPeriodSpec and GetPeriodGroup look a code up directly, then retry with
 * the code from Charting3.PeriodHelper.ResolveBasePeriodLoose. The same file holds helpers used
 * around charts: a passphrase string cipher, TLS certificate checks and report text, colour codes
 * with reserved negative values, a change-tracking hashtable, the ChartPeriod settings struct with
 * its label, key and XML round trips, and small data holders.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.ComponentModel;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using OrderTypes;

namespace Charting
{
    /// <summary>
    /// Список графиков, доступных для пользователя
    /// </summary>
    public class ChartPeriods
    {
        /// <summary>
        /// Maps a period code to the list of periods offered for it; several codes point at the
        /// same PeriodList instance, so a change made through one code's Periods shows under every
        /// code that shares it.
        /// </summary>
        private static Dictionary<int, PeriodList> availablePeriods; // все доступные пользователю графики

        /// <summary>
        /// Maps a period code to its default TimePeriod; it starts with no entry for 2011, though
        /// that code has a list in availablePeriods, and ParseDefaults or SetPeriodDefault may add
        /// or replace entries at run time.
        /// </summary>
        private static Dictionary<int, TimePeriod> defaultPeriods; // графики по умолчанию

        /// <summary>
        /// Runs once, before the first use of any static member, so both tables are filled before
        /// GetPeriodSpec, GetPeriodGroup or ParseDefaults can read them.
        /// </summary>
        static ChartPeriods()
        {
            availablePeriods = new Dictionary<int, PeriodList>();
            defaultPeriods = new Dictionary<int, TimePeriod>();

            if (availablePeriods != null)
            {
                // Codes 0, 10093 and 2011 get one shared list, so GetPeriodGroup returns the same
                // List object for any of them.
                availablePeriods[0] = availablePeriods[10093] = availablePeriods[2011] = new PeriodList(new List<TimePeriod>()
                {
                    new TimePeriod(30, 1), new TimePeriod(60, 1), new TimePeriod(240, 1), new TimePeriod(1), new TimePeriod(5), new TimePeriod(10), new TimePeriod(30), new TimePeriod(90)
                });

                var lst = new PeriodList(new List<TimePeriod>()
                {
                    new TimePeriod(1), new TimePeriod(5), new TimePeriod(10), new TimePeriod(20), new TimePeriod(30), new TimePeriod(90)
                });

                // Codes 1, 5, 15 and 30 likewise share the single list built just above.
                availablePeriods[1] = availablePeriods[5] = availablePeriods[15] = availablePeriods[30] = lst;

                availablePeriods[60] = new PeriodList(new List<TimePeriod>()
                {
                    new TimePeriod(10), new TimePeriod(15), new TimePeriod(20), new TimePeriod(30), new TimePeriod(60), new TimePeriod(90), new TimePeriod(180), new TimePeriod(1, 525960)
                });

                availablePeriods[240] = new PeriodList(new List<TimePeriod>()
                {
                     new TimePeriod(30), new TimePeriod(60), new TimePeriod(90), new TimePeriod(180), new TimePeriod(1, 525960)
                });

                // The lists for 1440 and 10080 hold the same entries but are separate instances,
                // so a change to one does not reach the other.
                availablePeriods[1440] = new PeriodList(new List<TimePeriod>()
                {
                     new TimePeriod(3, 43200), new TimePeriod(6, 43200), new TimePeriod(1, 525960), new TimePeriod(2, 525960), new TimePeriod(3, 525960), new TimePeriod(5, 525960), new TimePeriod(10, 525960), new TimePeriod(15, 525960), new TimePeriod(20, 525960)
                });

                availablePeriods[10080] = new PeriodList(new List<TimePeriod>()
                {
                     new TimePeriod(3, 43200), new TimePeriod(6, 43200), new TimePeriod(1, 525960), new TimePeriod(2, 525960), new TimePeriod(3, 525960), new TimePeriod(5, 525960), new TimePeriod(10, 525960), new TimePeriod(15, 525960), new TimePeriod(20, 525960)
                    });

                availablePeriods[43200] = new PeriodList(new List<TimePeriod>()
                {
                    new TimePeriod(1, 525960), new TimePeriod(2, 525960), new TimePeriod(3, 525960), new TimePeriod(4, 525960), new TimePeriod(5, 525960), new TimePeriod(10, 525960), new TimePeriod(15, 525960), new TimePeriod(20, 525960)
                });

                availablePeriods[525960] = new PeriodList(new List<TimePeriod>()
                {
                    new TimePeriod(5, 525960), new TimePeriod(10, 525960), new TimePeriod(20, 525960), new TimePeriod(50, 525960), new TimePeriod(100, 525960)
                });
            }

            if (defaultPeriods != null)
            {
                defaultPeriods[0] = new TimePeriod(30, 1);
                defaultPeriods[10093] = new TimePeriod(30, 1);

                defaultPeriods[1] = new TimePeriod(5);
                defaultPeriods[5] = new TimePeriod(5);
                defaultPeriods[15] = new TimePeriod(10);
                defaultPeriods[30] = new TimePeriod(30);

                defaultPeriods[60] = new TimePeriod(30);
                defaultPeriods[240] = new TimePeriod(90);

                defaultPeriods[1440] = new TimePeriod(6, 43200);
                defaultPeriods[10080] = new TimePeriod(2, 525960);
                defaultPeriods[43200] = new TimePeriod(10, 525960);
                defaultPeriods[525960] = new TimePeriod(20, 525960);

                // Stores the serialized defaults built from the entries just added, for example
                // "1:m:n|5:m:n|…", with each pair taken from that entry's Multiplier and Minutes.
                Utils.SettingsPath = SerializeDefaults();
            }
        }

        /// <summary>
        /// Returns a new array on every call, listing the twelve codes that have entries in both
        /// tables, so callers may change it freely.
        /// </summary>
        public static int[] GetPeriodCodes()
        {
            return new int[] {
                0,
                10093,
                1,
                5,
                15,
                30,
                60,
                240,
                1440,
                10080,
                43200,
                525960
             };
        }

        /// <summary>
        /// Получить стандартный период графика
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public static TimePeriod GetPeriodSpec(int period)
        {
            // Any negative code gets a fresh TimePeriod(1) rather than a table entry.
            if (period < 0)
            {
                return new TimePeriod(1);
            }
            else if (defaultPeriods.ContainsKey(period))
            {
                return defaultPeriods[period];
            }
            else
            {
                int i = 0;
                
                // When the resolver returns true, its ref output replaces the code and the default
                // table is tried again; when it returns false, the code stays as it was.
                if (Charting3.PeriodHelper.ResolveBasePeriodLoose(period, ref i))
                    period = i;

                if (defaultPeriods.ContainsKey(period))
                {
                    return defaultPeriods[period];
                }
                else 
                {
                    // Codes with no default fall back to the first entry of their list; code 2011,
                    // if the resolver leaves it as it is, ends here and yields TimePeriod(30, 1),
                    // the first entry of the list it shares with 0 and 10093; a code with neither
                    // a default nor a list returns null.
                    List<TimePeriod> list = GetPeriodGroup(period);
                    if (list != null && list.Count > 0)
                    {
                        return list[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A null periodDesc is ignored, so an existing default is never cleared this way; any
        /// code, listed or not, may be given a default.
        /// </summary>
        public static void SetPeriodDefault(int period, TimePeriod periodDesc)
        {
            if (TimePeriod.AreNotEqual(periodDesc, null))
            {
                defaultPeriods[period] = periodDesc;
            }
        }

        /// <summary>
        /// Задать стандартные периоды графиков
        /// </summary>
        /// <param name="val"></param>
        public static void ParseDefaults(string val)
        {
            // Null or empty input changes nothing; a thrown exception is only logged, and entries
            // parsed before it stay in defaultPeriods because the inner overload writes as it
            // goes.
            try
            {
                if (!String.IsNullOrEmpty(val))
                    ParseDefaults(val, defaultPeriods);
            }
            catch (Exception e)
            {
                Utils.LogException(e, "ChartAvailablePeriods::SetDefaultValueForPeriod");
            }
        }

        /// <summary>
        /// Each '|'-separated entry must read "code:multiplier:minutes"; entries with fewer than
        /// three fields or a non-integer field are skipped without error, fields after the third
        /// are ignored, and a later entry for the same code overwrites an earlier one.
        /// </summary>
        public static void ParseDefaults(string val, Dictionary<int, TimePeriod> tPeriodDefaults)
        {
            foreach (string str in val.Split('|'))
            {
                string[] items = str.Split(':');
                if (items.Length > 2)
                {
                    int periodType;
                    if (int.TryParse(items[0], out periodType))
                    {
                        int period;
                        if (int.TryParse(items[1], out period))
                        {
                            int end;
                            if (int.TryParse(items[2], out end))
                            {
                                // A stored end value of 518400 is read as 525960, the value the
                                // tables use.
                                if (518400 == end)
                                    end = 525960;

                                // Only codes that have a list are checked; for any other code the
                                // parsed pair is stored as it is.
                                if (availablePeriods != null && availablePeriods.ContainsKey(periodType))
                                {
                                    try
                                    {
                                        List<TimePeriod> list = availablePeriods[periodType].Periods;
                                        // When no list entry has both this Multiplier and these
                                        // Minutes, the pair is swapped for the first entry's
                                        // values; for example "60:7:1" is replaced by the values
                                        // of TimePeriod(10), the first entry for code 60. An
                                        // exception here, such as an empty list, leaves the parsed
                                        // pair in place.
                                        if (TimePeriod.AreEqual(list.Find(x => (x.Multiplier == period && x.Minutes == end)), null))
                                        {
                                            period = list[0].Multiplier;
                                            end = list[0].Minutes;
                                        }
                                    }
                                    catch
                                    { }
                                }

                                // Always writes a new TimePeriod built from the checked pair, so
                                // the caller's dictionary never holds a reference to a list entry.
                                tPeriodDefaults[periodType] = new TimePeriod(period, end);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the string ParseDefaults reads, in the key order of the dictionary; the round
        /// trip holds as long as the two-argument TimePeriod constructor gives back the same
        /// Multiplier and Minutes.
        /// </summary>
        public static string SerializeDefaults()
        {
            string s = "";
            try
            {
                if (defaultPeriods != null)
                {
                    foreach (int item in defaultPeriods.Keys)
                    {
                        TimePeriod target = defaultPeriods[item];
                        int p1 = target.Multiplier;
                        int p2 = target.Minutes;
                        // A null entry throws here, and the text built so far is then returned
                        // with its trailing '|' still on it.
                        s = s + item.ToString() + ":" + p1.ToString() + ":" + p2.ToString() + "|";
                    }
                    s = s.TrimEnd('|');
                }
            }
            catch (Exception e)
            {
                // On failure the partial string is still returned, so callers get text, never
                // null.
                Utils.LogException(e, "ChartAvailablePeriods::GetDefaultValueForPeriod");
            }
            return s;
        }

        /// <summary>
        /// Returns the shared list itself rather than a copy, so callers that change it change it
        /// for every code mapped to it.
        /// </summary>
        public static List<TimePeriod> GetPeriodGroup(int period)
        {
            // Negative codes use the list for code 1; any multiple of 10093, including 0, is
            // mapped to 10093, so 20186 uses the 10093 list and 0 keeps the list it already shares
            // with 10093.
            if (period < 0)
            {
                period = 1;
            }
            else if (period % 10093 == 0)
            {
                period = 10093;
            }

            if (availablePeriods.ContainsKey(period))
            {
                return availablePeriods[period].Periods;
            }
            else
            {
                // Same resolver retry as in GetPeriodSpec; if neither the code nor its resolved
                // code has a list, null is returned.
                int i = 0;
                if (Charting3.PeriodHelper.ResolveBasePeriodLoose(period, ref i))
                    period = i;

                if (availablePeriods.ContainsKey(period))
                {
                    return availablePeriods[period].Periods;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Holds the volume and the open, high, low, close and average prices of one bar; nothing here
    /// computes or checks these values.
    /// </summary>
    public class BarStatistics
    {
        public long Volume;
        /// <summary>
        /// Первая цена (Open)
        /// </summary>
        public double Open;
        /// <summary>
        /// Вторая цена(High)
        /// </summary>
        public double High;
        /// <summary>
        /// Третья цена (Low)
        /// </summary>
        public double Low;
        /// <summary>
        /// Четвертая цена (Close)
        /// </summary>
        public double Close;

        public double Average;
    }

    public class StringEncryptor
    {
        /// <summary>
        /// Encrypt the given string using the specified passphrase.
        /// </summary>
        /// <param name="plainText">
        /// The text to encrypt.
        /// </param>
        /// <param name="passPhrase">
        /// The passphrase to use for the encryption.
        /// </param>
        /// <returns>
        /// The encrypted text.
        /// </returns>
        public static String Encrypt(String plainText, // The text to encrypt
            String passPhrase)
        { // The passphrase to use for the encryption

            // Setup
            byte[] saltValueBytes = new byte[18];
            // Encrypt and Decrypt build the key and IV in the same steps, so text encrypted with a
            // passphrase decrypts only with that same passphrase.
            ASCIIEncoding ascii = new ASCIIEncoding();
            UTF8Encoding utf8Encoding = new UTF8Encoding();
            byte[] saltBytes = ascii.GetBytes("");
            byte[] plainBytes = utf8Encoding.GetBytes(plainText);
            // Derives the key from the passphrase with SHA1 and one iteration; GetBytes(256 / 8)
            // asks for 32 bytes, a 256-bit key.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(passPhrase, saltBytes, "SHA1", 1);
            byte[] keyBytes = pdb.GetBytes(256 / 8);
            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;
            // CBC mode with PKCS7 padding, the RijndaelManaged default, so the output grows to a
            // whole number of blocks, never staying the same size as the input.
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, saltValueBytes);
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            cryptoStream.FlushFinalBlock();
            byte[] bytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();
            // The cipher bytes are returned as Base64, which is the form Decrypt expects.
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Decrypt the given string using the specified passphrase.
        /// </summary>
        /// <param name="cipherText">
        /// The text to decrypt.
        /// </param>
        /// <param name="passPhrase">
        /// The passphrase to use for the decryption.
        /// </param>
        /// <returns>
        /// The decrypted text.
        /// </returns>
        public static String Decrypt(String cipherText, // The text to decrypt
            String passPhrase)
        { // The passphrase to use for the decryption

            // Setup
            byte[] saltValueBytes = new byte[18];
            // Must match Encrypt step for step; any change to salt, IV, hash, iteration count or
            // key size makes earlier ciphertext unreadable.
            ASCIIEncoding ascii = new ASCIIEncoding();
            UTF8Encoding utf8Encoding = new UTF8Encoding();
            byte[] saltBytes = ascii.GetBytes("");
            // Input that is not valid Base64 throws here; nothing in this method catches it.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(passPhrase, saltBytes, "SHA1", 1);
            byte[] keyBytes = pdb.GetBytes(256 / 8);
            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, saltValueBytes);
            MemoryStream memoryStream = new MemoryStream(cipherBytes);
            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            byte[] plainBytes = new byte[cipherBytes.Length];
            // The buffer is the cipher length, which padding makes at least as long as the plain
            // bytes; only decryptedCount bytes are turned back into text.
            int decryptedCount = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
            memoryStream.Close();
            cryptoStream.Close();
            return utf8Encoding.GetString(plainBytes, 0, decryptedCount);
        }
    }

    /// <summary>
    /// Pairs any object with a display text, and ToString returns that text, so a control that
    /// shows items through ToString shows Description, not the object.
    /// </summary>
    public class DescribedItem
    {
        public object Item;
        public string Description = "";

        public DescribedItem(object obj, string descr)
        {
            Description = descr;
            Item = obj;
        }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// Holds a bool whose setter raises ValueChanged; IsActive is a separate field that the setter
    /// does not read or change.
    /// </summary>
    public class NotifyingFlag
    {
        public bool IsActive = false;

        private bool _Value = false;

        public bool Value
        {
            get { return _Value; }
            // Raises ValueChanged on every assignment, even when the new value equals the old one,
            // so handlers may run more than once for the same state.
            set
            {
                _Value = value;
                if (ValueChanged != null)
                    ValueChanged();
            }
        }

        public event SettingsChangedHandler ValueChanged;
    }

    /// <summary>
    /// Copies display fields out of an X509Certificate2, pulls the CN value from the subject and
    /// issuer, and builds an error text from the TLS policy errors for FormatReport.
    /// </summary>
    public class CertificateDetails
    {
        private bool _IsVerified = false;

        public string Subject = "";
        public string Issuer = "";
        public string Version = "";
        public string ExpiryDate = "";
        public string EffectiveDate = "";
        public string Thumbprint = "";
        public string SerialNumber = "";
        public string PublicKeyAlgorithm = "";
        public string IssuerName = "";
        public string SubjectName = "";
        public string ErrorMessage = "";

        [System.Diagnostics.DebuggerStepThrough]
        public CertificateDetails(X509Certificate2 x509, SslPolicyErrors SSLPolicyErrors, bool Verified)
        {
            Subject = x509.Subject;
            Issuer = x509.Issuer;
            Version = x509.Version.ToString();
            ExpiryDate = x509.NotAfter.ToString();
            EffectiveDate = x509.NotBefore.ToString();
            Thumbprint = x509.Thumbprint;
            SerialNumber = x509.SerialNumber;
            PublicKeyAlgorithm = x509.PublicKey.Oid.FriendlyName;
            _IsVerified = Verified;

            // Finds the CN value; for "CN=host, O=Org" the CN starts at 0 and the comma is at 7,
            // so Substring(3, 4) gives "host".
            try
            {
                var str = Subject.IndexOf("CN=");
                var ip2 = Subject.IndexOf(',', str);
                // When CN is the last part there is no comma, so the value runs to the end of the
                // string.
                if (ip2 < 0) ip2 = Subject.Length;
                // If there is no "CN=" at all, IndexOf returns -1, the comma search throws, the
                // catch swallows it and SubjectName stays empty; the issuer block below works the
                // same way.
                SubjectName = Subject.Substring(str + 3, ip2 - str - 3);
            }
            catch (Exception)
            {
            }

            try
            {
                var str = Issuer.IndexOf("CN=");
                var ip2 = Issuer.IndexOf(',', str);
                if (ip2 < 0) ip2 = Issuer.Length;
                IssuerName = Issuer.Substring(str + 3, ip2 - str - 3);
            }
            catch (Exception)
            { }

            // Only the name-mismatch and chain-error flags add a line; other SslPolicyErrors flags
            // add none of their own.
            var resError = new StringBuilder();

            if (SSLPolicyErrors != System.Net.Security.SslPolicyErrors.None)
            {
                if ((SSLPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch)
                {
                    resError.AppendLine("* The security certificate presented by this server was issued for a different server.");
                }
                if ((SSLPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors)
                {
                    resError.AppendLine("* The certificate was issued not by trusted certificate center.");
                }
            }

            // Added in every case, even when SSLPolicyErrors is None, so ErrorMessage is never
            // empty.
            resError.AppendLine("\nSecurity certificate problems may indicate an attempt to fool you or intercept any data you send to the server.");

            ErrorMessage = resError.ToString();
        }

        /// <summary>
        /// Returns an empty string when neither CN name could be found; otherwise a status line,
        /// the error text when not verified, then the subject, issuer and expiry date lines.
        /// </summary>
        public string FormatReport()
        {
            if (!String.IsNullOrEmpty(SubjectName) || !String.IsNullOrEmpty(IssuerName))
            {
                StringBuilder sb = new StringBuilder();

                // Uses the Verified value passed to the constructor, not a check made here.
                if (!_IsVerified)
                {
                    sb.AppendLine($"{Localization2.Translate("screen.certificationInfo.VerificationFailed")}:");
                    if (!String.IsNullOrEmpty(ErrorMessage))
                        sb.AppendLine($"{ErrorMessage}");
                }
                else
                    sb.AppendLine($"{Localization2.Translate("screen.certificationInfo.VerificationTrue")}");

                sb.AppendLine($"{Localization2.Translate("screen.certificationInfo.certificateInformation")}:");
                sb.AppendLine($"* {Localization2.Translate("screen.certificationInfo.to")}: {SubjectName}");
                sb.AppendLine($"* {Localization2.Translate("screen.certificationInfo.from")}: {IssuerName}");
                sb.AppendLine($"* {Localization2.Translate("screen.certificationInfo.validDate")}: {ExpiryDate}");

                return sb.ToString();
            }

            return "";
        }
    }

    /// <summary>
    /// Holds what a TLS callback receives and, after Validate, the outcome and the details.
    /// </summary>
    public class CertificateValidation
    {
        public X509Certificate Certificate;
        public X509Chain Chain;
        public SslPolicyErrors PolicyErrors;

        /// <summary>
        /// Starts true, so IsValid reports true until Validate runs and finds a problem.
        /// </summary>
        private bool _IsVerified = true;

        public bool IsValid
        {
            get { return _IsVerified; }
        }

        public CertificateDetails Details;

        public CertificateValidation(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            Certificate = certificate;
            Chain = chain;
            PolicyErrors = sslPolicyErrors;
        }

        /// <summary>
        /// Must be called before IsValid or Details mean anything; it may be called again and
        /// overwrites both results.
        /// </summary>
        public void Validate()
        {
            try
            {
                // Uses the certificate as it is when it is already an X509Certificate2, else wraps
                // it so Verify and CertificateDetails can use it.
                var cert = (Certificate as X509Certificate2) ?? new X509Certificate2(Certificate);
                // Valid only when the certificate chain verifies and the TLS stack reported no
                // policy errors; either one alone is not enough.
                _IsVerified = cert.Verify() && PolicyErrors == SslPolicyErrors.None;
                // Details stays null when the issuer is empty, so callers must check it before
                // use.
                if (!String.IsNullOrEmpty(Certificate.Issuer))
                    Details = new CertificateDetails(cert, PolicyErrors, IsValid);
            }
            catch
            {
                // Any exception, including one thrown while building Details, marks the
                // certificate invalid; Details may then stay null.
                _IsVerified = false;
            }
        }
    }

    /// <summary>
    /// Работа с цветами в диалоге и в XML
    /// </summary>
    public class ColorCodec
    {
        /// <summary>
        /// Maps three zero-alpha colours to their own negative codes, because their ARGB value
        /// alone could not tell them apart; System.Drawing equality also compares known-colour and
        /// name state, so Transparent, Empty and FromArgb(0, 0, 0, 0) are not equal to each other.
        /// </summary>
        public static int ToCode(Color color)
        {
            if (color == Color.Transparent) return -2;
            if (color == Color.Empty) return -3;
            if (color == Color.FromArgb(0, 0, 0, 0)) return -4;

            return color.ToArgb();
        }

        /// <summary>
        /// Reverses ToCode: -2, -3 and -4 give back the matching special colour, and any other
        /// integer is read as an ARGB value.
        /// </summary>
        public static Color FromCode(int value)
        {
            if (value == -2) return Color.Transparent;
            if (value == -3) return Color.Empty;
            if (value == -4) return Color.FromArgb(0, 0, 0, 0);

            return Color.FromArgb(value);
        }

        /// <summary>
        /// Проверить, что цвет количественно пустой
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static bool IsSpecialColor(Color color)
        {
            // True for exactly the three colours that ToCode stores as negative codes.
            if (color == Color.FromArgb(0, 0, 0, 0) ||
                color == Color.Transparent ||
                color == Color.Empty
                )
                return true;

            return false;
        }

    }

    /// <summary>
    ///  хеш-таблица, которая отслеживает были ли данные сохранены
    /// </summary>
    public class DirtyHashtable : System.Collections.Hashtable
    {
        /// <summary>
        /// Add, the indexer setter and Remove set wasChanges to true; Clear sets it to false.
        /// </summary>
        public override void Add(object key, object value)
        {
            base.Add(key, value);
            wasChanges = true;
        }

        public override object this[object key]
        {
            get
            {
                return base[key];
            }
            set
            {
                base[key] = value;
                wasChanges = true;
            }
        }

        /// <summary>
        /// Clearing resets the flag to false, so a table that was just cleared reads as unchanged.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            wasChanges = false;
        }

        /// <summary>
        /// Sets the flag even when the key was not present and nothing was removed.
        /// </summary>
        public override void Remove(object key)
        {
            base.Remove(key);
            wasChanges = true;
        }

        /// <summary>
        /// A public field; nothing in this class resets it except Clear, so the code that saves the
        /// table has to set it back to false itself.
        /// </summary>
        public bool wasChanges = false;
    }

    /// <summary>
    /// Содержит потребительские настройки графика
    /// </summary>
    public struct ChartPeriod
    {
        /// <summary>
        /// Struct holding a chart's period code, the parameters of each non-time chart kind, and
        /// its label; ToString and GetShortName build labels, the additional-key methods turn the
        /// kind's parameters into a string and back, and WriteXml and ReadXml store the fields as
        /// XML attributes.
        /// </summary>
        public int GraphType;
        public int period;
        public int rangeVal;
        public int kagiVal;
        public int renkoVal;
        public RenkoStyle renkoStyle;
        public PNFStyle ticTacStyle;
        public int ticTacReverse;
        public int ticTacHeight;
        public int threeLinesLength;
        public PeriodKind chartIntervalType;

        public string LabelText;
        public ChartDataType chartDataType;

        /// <summary>
        /// функция получения краткой информации о периоде Day {Tick} {Volume} {Point Figure box and/or reversal} Renko{Range or Step} Kagi{Range or Reversal} Three Lines Break {Line in break}
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // retE holds the parameter suffix for Kagi, Renko, point-and-figure and line break
            // kinds; the other kinds add none.
            string retE = String.Empty;
            string retP = String.Empty;

            switch (chartIntervalType)
            {
                case PeriodKind.Kagi:
                    retE = $" {kagiVal} {Localization2.Translate("chart.shortPeriodName.kagi")}";
                    break;
                case PeriodKind.Renko:
                    retE = $" {renkoVal}  {Localization2.Translate("chart.shortPeriodName.Renko")}";
                    break;
                case PeriodKind.PointAndFigure:
                    retE = $" {ticTacHeight}x{ticTacReverse} {Localization2.Translate("chart.shortPeriodName.PnF")}";
                    break;
                case PeriodKind.ThreeLinesBreak:
                    retE = $" {threeLinesLength} {Localization2.Translate("chart.shortPeriodName.LineBreak")}";
                    break;
            }

            // Code 0 reads "1 ticks", or the literal "1t" when a parameter suffix follows;
            // negative codes give the tick count with the sign removed, so -100 reads "100 ticks".
            if (period == 0)
            {
                retP = $"1 {Localization2.Translate("chart.shortPeriodName.ticks")}";
                if (chartIntervalType == PeriodKind.Renko || chartIntervalType == PeriodKind.Kagi || chartIntervalType == PeriodKind.ThreeLinesBreak || chartIntervalType == PeriodKind.PointAndFigure)
                    retP = "1t";
            }
            else if (period < 0)
            {
                retP = $"{period * -1} {Localization2.Translate("chart.shortPeriodName.ticks")}";
            }
            else if (period == 2011)
            {
                // The range label uses rangeVal and the literal "Rg", where GetShortName
                // translates that suffix.
                retP = $"{rangeVal} Rg";
            }
            else if (period % 10093 == 0)
            {
                // The checks run from the largest unit down and the first divisor wins: 43200
                // reads "1 M" and not "30 D", 10080 reads "1 W" and not "7 D", 1440 reads "1 D"
                // and not "24 H", and 120 reads "2 H".
                retP = $"{period / 10093} {Localization2.Translate("chart.shortPeriodName.s")}";
            }
            else if (period % 525960 == 0)
            {
                retP = $"{period / 525960} {Localization2.Translate("chart.shortPeriodName.Y")}";
            }
            else if (period % 43200 == 0) // 43200 минут, это 30 дней месяца
            {
                retP = $"{period / 43200} {Localization2.Translate("chart.shortPeriodName.M")}";
            }
            else if (period % 10080 == 0) // 10080 минут, это 7 дней недели, кратные недели
            {
                retP = $"{period / 10080} {Localization2.Translate("chart.shortPeriodName.W")}";
            }
            else if (period % 1440 == 0) // 1440 минут, это 24 из часов, кратные дням
            {
                retP = $"{period / 1440} {Localization2.Translate("chart.shortPeriodName.D")}";
            }
            else if (period % 60 == 0)  // кратное часу
            {
                retP = $"{period / 60} {Localization2.Translate("chart.shortPeriodName.H")}";
            }
            else
            {
                retP = $"{period} {Localization2.Translate("chart.shortPeriodName.m")}";
            }

            // Period text first, then the suffix; for example period 240 with Kagi and kagiVal 3
            // gives "4 H 3 kagi", with the unit words translated.
            return retP + retE;
        }

        /// <summary>
        /// Builds the string read back by ParseAdditionalKey, with parts joined by '$': Renko gives
        /// "value$style", point and figure "height$style$reverse", and Kagi, range and line break
        /// give a single number. The first matching test wins, so a Renko or Kagi chart with period
        /// 2011 writes its own value, not rangeVal.
        /// </summary>
        public string ToAdditionalKey()
        {
            if (chartDataType == ChartDataType.Renco)
            {
                return $"{renkoVal}${((int)renkoStyle).ToString()}";
            }
            else if (chartDataType == ChartDataType.Kagi)
            {
                return kagiVal.ToString();
            }
            else if (period == 2011)
            {
                return rangeVal.ToString();
            }
            else if (chartDataType == ChartDataType.TicTac)
            {
                return $"{ticTacHeight}${((int)ticTacStyle).ToString()}${ticTacReverse}";
            }
            else if (chartDataType == ChartDataType.ThreeLinesBreak)
            {
                return threeLinesLength.ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Default data with code 0 is Default; any other multiple of 2011, such as 4022, is Range;
        /// every other case and any type not listed is Period.
        /// </summary>
        public static PeriodKind GetKind(ChartDataType chartDataType, int period)
        {
            switch (chartDataType)
            {
                case ChartDataType.Default:
                    if (period == 0) return PeriodKind.Default;
                    if (period % 2011 == 0) return PeriodKind.Range;
                    return PeriodKind.Period;

                case ChartDataType.Kagi:
                    return PeriodKind.Kagi;

                case ChartDataType.Renco:
                    return PeriodKind.Renko;

                case ChartDataType.ThreeLinesBreak:
                    return PeriodKind.ThreeLinesBreak;

                case ChartDataType.TicTac:
                    return PeriodKind.PointAndFigure;
            }

            return PeriodKind.Period;
        }

        /// <summary>
        /// Any parse error is swallowed, and fields set before the error keep their new values; for
        /// example "5$1" on a Renko chart sets renkoVal to 5 and renkoStyle to 1.
        /// </summary>
        public void ParseAdditionalKey(string additionalKey)
        {
            try
            {
                if (chartDataType == ChartDataType.Renco)
                {
                    // RemoveEmptyEntries drops empty parts, so "5$$1" still reads as two values.
                    string[] vals = additionalKey.Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);

                    renkoVal = int.Parse(vals[0]);
                    renkoStyle = (RenkoStyle)int.Parse(vals[1]);
                }
                else if (chartDataType == ChartDataType.Kagi)
                {
                    kagiVal = int.Parse(additionalKey);
                }
                else if (period == 2011)
                {
                    rangeVal = int.Parse(additionalKey);
                }

                // A second, separate chain, so a point-and-figure or line break chart with period
                // 2011 gets rangeVal set first and then parses the same string again.
                if (chartDataType == ChartDataType.TicTac)
                {
                    string[] vals = additionalKey.Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);

                    ticTacHeight = int.Parse(vals[0]);
                    ticTacStyle = (PNFStyle)int.Parse(vals[1]);
                    ticTacReverse = int.Parse(vals[2]);
                }
                else if (chartDataType == ChartDataType.ThreeLinesBreak)
                {
                    threeLinesLength = int.Parse(additionalKey);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Does nothing for a null element; otherwise every field is written, whatever the chart
        /// kind, with enums stored as integers.
        /// </summary>
        public void WriteXml(XmlElement xml)
        {
            if (xml == null)
                return;

            // Attributes are created from the shared SettingsXmlStore document; appending an
            // attribute whose name is already on the element replaces the old one, so writing
            // twice to the same element leaves one set.
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("ChartDataType"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("grType"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Kagi"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("LabelText"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Period"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Range"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Renko"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("RenkoStyle"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("ThreeLinesLength"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("TicTacHeight"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("TicTacReverse"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("TicTacStyle"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Type"));

            // Names must match those ReadXml looks for; renaming one here leaves that field at its
            // default on the next read.
            xml.Attributes["ChartDataType"].Value = ((int)chartDataType).ToString();
            xml.Attributes["grType"].Value = this.GraphType.ToString();
            xml.Attributes["Kagi"].Value = kagiVal.ToString();
            xml.Attributes["LabelText"].Value = LabelText;
            xml.Attributes["Period"].Value = period.ToString();
            xml.Attributes["Range"].Value = rangeVal.ToString();
            xml.Attributes["Renko"].Value = renkoVal.ToString();
            xml.Attributes["RenkoStyle"].Value = ((int)renkoStyle).ToString();
            xml.Attributes["ThreeLinesLength"].Value = threeLinesLength.ToString();
            xml.Attributes["TicTacHeight"].Value = ticTacHeight.ToString();
            xml.Attributes["TicTacReverse"].Value = ticTacReverse.ToString();
            xml.Attributes["TicTacStyle"].Value = ((int)ticTacStyle).ToString();
            xml.Attributes["Type"].Value = ((int)chartIntervalType).ToString();
        }


        /// <summary>
        /// Builds a new struct, so any attribute that is missing keeps its default value, zero or
        /// null.
        /// </summary>
        public static ChartPeriod ReadXml(XmlNode what)
        {
            // A null Attributes collection, as on a non-element node, returns an all-default
            // ChartPeriod.
            ChartPeriod others = new ChartPeriod();

            if (what.Attributes != null)
            {
                try
                {
                    // Attributes are read in this order, and the first one that is not a valid
                    // integer stops the rest, leaving later fields at their defaults while earlier
                    // ones keep what was read.
                    if (what.Attributes["ChartDataType"] != null)
                        others.chartDataType = (ChartDataType)int.Parse(what.Attributes["ChartDataType"].Value);
                    if (what.Attributes["grType"] != null)
                        others.GraphType = int.Parse(what.Attributes["grType"].Value);
                    if (what.Attributes["Kagi"] != null)
                        others.kagiVal = int.Parse(what.Attributes["Kagi"].Value);
                    if (what.Attributes["LabelText"] != null)
                        others.LabelText = what.Attributes["LabelText"].Value;
                    if (what.Attributes["Period"] != null)
                        others.period = int.Parse(what.Attributes["Period"].Value);
                    if (what.Attributes["Range"] != null)
                        others.rangeVal = int.Parse(what.Attributes["Range"].Value);
                    if (what.Attributes["Renko"] != null)
                        others.renkoVal = int.Parse(what.Attributes["Renko"].Value);
                    if (what.Attributes["RenkoStyle"] != null)
                        others.renkoStyle = (RenkoStyle)int.Parse(what.Attributes["RenkoStyle"].Value);
                    if (what.Attributes["ThreeLinesLength"] != null)
                        others.threeLinesLength = int.Parse(what.Attributes["ThreeLinesLength"].Value);
                    if (what.Attributes["TicTacHeight"] != null)
                        others.ticTacHeight = int.Parse(what.Attributes["TicTacHeight"].Value);
                    if (what.Attributes["TicTacReverse"] != null)
                        others.ticTacReverse = int.Parse(what.Attributes["TicTacReverse"].Value);
                    if (what.Attributes["TicTacStyle"] != null)
                        others.ticTacStyle = (PNFStyle)int.Parse(what.Attributes["TicTacStyle"].Value);
                    if (what.Attributes["Type"] != null)
                        others.chartIntervalType = (PeriodKind)int.Parse(what.Attributes["Type"].Value);
                }
                catch
                {
                }
            }

            return others;
        }

        /// <summary>
        /// Same rules as ToString, except that the "t" and "Rg" suffixes go through
        /// Localization2.Translate and are not literal text.
        /// </summary>
        public string GetShortName()
        {
            string retE = String.Empty;
            string retP = String.Empty;

            switch (chartIntervalType)
            {
                case PeriodKind.Kagi:
                    retE = $" {kagiVal} {Localization2.Translate("chart.shortPeriodName.kagi")}";
                    break;
                case PeriodKind.Renko:
                    retE = $" {renkoVal}  {Localization2.Translate("chart.shortPeriodName.Renko")}";
                    break;
                case PeriodKind.PointAndFigure:
                    retE = $" {ticTacHeight}x{ticTacReverse} {Localization2.Translate("chart.shortPeriodName.PnF")}";
                    break;
                case PeriodKind.ThreeLinesBreak:
                    retE = $" {threeLinesLength} {Localization2.Translate("chart.shortPeriodName.LineBreak")}";
                    break;
            }

            if (period == 0)
            {
                retP = $"1 {Localization2.Translate("chart.shortPeriodName.ticks")}";
                if (chartIntervalType == PeriodKind.Renko || chartIntervalType == PeriodKind.Kagi || chartIntervalType == PeriodKind.ThreeLinesBreak || chartIntervalType == PeriodKind.PointAndFigure)
                    retP = $"1{Localization2.Translate("chart.shortPeriodName.t")}";
            }
            else if (period < 0)
            {
                retP = $"{period * -1} {Localization2.Translate("chart.shortPeriodName.ticks")}";
            }
            else if (period == 2011)
            {
                retP = $"{rangeVal} {Localization2.Translate("chart.shortPeriodName.Rg")}";
            }
            else if (period % 10093 == 0)
            {
                retP = $"{period / 10093} {Localization2.Translate("chart.shortPeriodName.s")}";
            }
            else if (period % 525960 == 0)
            {
                retP = $"{period / 525960} {Localization2.Translate("chart.shortPeriodName.Y")}";
            }
            else if (period % 43200 == 0)       // 43200 минут, это 30 дней месяца
            {
                retP = $"{period / 43200} {Localization2.Translate("chart.shortPeriodName.M")}";
            }
            else if (period % 10080 == 0)       // 10080 минут, это 7 дней недели, кратные недели
            {
                retP = $"{period / 10080} {Localization2.Translate("chart.shortPeriodName.W")}";
            }
            else if (period % 1440 == 0)        // 1440 минут, это 24 из часов, кратные дням
            {
                retP = $"{period / 1440} {Localization2.Translate("chart.shortPeriodName.D")}";
            }
            else if (period % 60 == 0)          // кратное часу
            {
                retP = $"{period / 60} {Localization2.Translate("chart.shortPeriodName.H")}";
            }
            else
            {
                retP = $"{period} {Localization2.Translate("chart.shortPeriodName.m")}";
            }

            return retP + retE;
        }
    }

    public class QuoteSnapshot
    {
        /// <summary>
        /// Quote1 is set by both constructors; Quote3 only by the two-argument one, and DayBars by
        /// neither, so it stays null until a caller assigns it.
        /// </summary>
        public Quote1Message Quote1;
        public Quote3Message Quote3;
        public List<InstrumentDayBarMessage> DayBars;

        public QuoteSnapshot(Quote1Message q1)
        {
            Quote1 = q1;
        }

        /// <summary>
        /// Chains to the one-argument constructor so Quote1 is set the same way in both.
        /// </summary>
        public QuoteSnapshot(Quote1Message q1, Quote3Message q3) : this(q1)
        {
            Quote3 = q3;
        }
    }

    /// <summary>
    /// Groups the callbacks and the view a chart is wired to; every field is public and may be
    /// null.
    /// </summary>
    public class ChartHandlers
    {
        /// <summary>
        /// If several handlers are attached, invoking the delegate returns only the last handler's
        /// QuoteSnapshot.
        /// </summary>
        public delegate QuoteSnapshot ChartHost();

        public delegate void ChartSettings(QuoteSnapshot quotesContainer);

        /// <summary>
        /// Invoked to get the current quote snapshot from whoever hosts the chart.
        /// </summary>
        public ChartHost Owner;
        public SettingsChangedHandler Changed;
        /// <summary>
        /// Receives a quote snapshot to work with.
        /// </summary>
        public ChartSettings Context;
        public ChartView View;
    }

    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string description)
        {
            // Translates the key once, when the attribute is built, and stores the text as the
            // description.
            DescriptionValue = Localization2.Translate(description);
        }
    }

    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category) : base(category)
        {
        }

        /// <summary>
        /// CategoryAttribute calls this the first time Category is read and keeps the result; the
        /// key passed to the base constructor is shown if it returns null.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return Localization2.Translate(value);
        }
    }

    /// <summary>
    /// Holds settings and callbacks for one series: a minimum price, an existence flag, two change
    /// handlers, a style and the list of position elements.
    /// </summary>
    public class SeriesSettings
    {
        public double MinPrice;
        public bool IsExist;
        public SettingsChangedHandler Changed;
        public SettingsChangedHandler GetElement;
        public SeriesStyle XForm;
        public List<PositionBase> Elements;
    }

    public class ZoomState
    {
        public double MaxPrice;
    }

    /// <summary>
    /// Holds the minimum, maximum and step of a price range; the setters accept any value, and
    /// nothing checks how the three relate.
    /// </summary>
    public class PriceRange
    {
        private double minimum;
        private double maximum;
        private double step;

        public double Minimum
        {
            get { return minimum; }
            set { minimum = value; }
        }

        public double Maximum
        {
            get { return maximum; }
            set { maximum = value; }
        }

        public double Step
        {
            get { return step; }
            set { step = value; }
        }
    }
}
