/*
 * Loads an allow-list of host names and certificate fingerprints from a rules dictionary, then
 * answers two questions: whether a host with an optional port is permitted, and whether any
 * certificate in an X509 chain matches a fingerprint. Until LoadRules supplies values, both lists
 * are empty and both checks return false. A fingerprint may match either a certificate's SHA-1
 * thumbprint or the SHA-256 hex digest that ComputeSha256Hex makes from its raw data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace TradeHistory
{
    public class BrandingNetPolicy
    {
        private List<string> _branding_net_domain_names = new List<string>();
        private List<string> _branding_net_certificates_thumbprint = new List<string>();
        private bool _useCertificateValidation = false;


        /// <summary>
        /// A missing key, or an empty domain or fingerprint value, leaves the current setting as it
        /// is, so later calls only override what they supply. A null dictionary changes nothing.
        /// </summary>
        public void LoadRules(Dictionary<string, object> rules)
        {
            if (rules == null) return;

            object tmpValue;

            if (rules.TryGetValue("BRANDING_NET_USE_CERTIFICATE_VALIDATION", out tmpValue))
            {
                // Only the exact string "1" turns validation on; "true", "0" or a non-string value
                // all turn it off.
                _useCertificateValidation = ((tmpValue as string) == "1");
            }

            if (rules.TryGetValue("BRANDING_NET_DOMAIN_NAMES", out tmpValue))
            {
                var stringValue = tmpValue as string;
                if (!string.IsNullOrEmpty(stringValue))
                {
                    // Empty segments are dropped, so "a.b;;c.d;" gives two names. Segments are not
                    // trimmed, so a space after a semicolon stays part of the name.
                    _branding_net_domain_names = stringValue.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
            }

            if (rules.TryGetValue("BRANDING_NET_CERTIFICATES_THUMBPRINT", out tmpValue))
            {
                var thumbprintString = tmpValue as string;
                if (!string.IsNullOrEmpty(thumbprintString))
                {
                    var thumbprints = thumbprintString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    _branding_net_certificates_thumbprint = new List<string>();
                    // Spaces and colons are stripped, so "AB:CD EF" is stored as "ABCDEF" and can
                    // be compared with the bare hex strings computed from certificates.
                    thumbprints.ForEach(x => _branding_net_certificates_thumbprint.Add(x.Replace(" ", "").Replace(":", "")));
                }
            }
        }

        /// <summary>
        /// Matching is a case-sensitive check that the host, after the port is removed, equals a
        /// name or ends with it at a dot boundary.
        /// With no domain names loaded, every host is rejected.
        /// </summary>
        public bool IsHostAllowed(string host)
        {
            string hostWithoutWidth = ExtractHost(host);
            if (string.IsNullOrEmpty(hostWithoutWidth))
                return false;

            foreach (var name in _branding_net_domain_names)
            {
                // With name "b.c", hosts "b.c" and "a.b.c" match but "ab.c" does not. With ".b.c",
                // only hosts ending in ".b.c" match, not "b.c" itself.
                if (hostWithoutWidth == name || hostWithoutWidth.EndsWith("." + name)
                    || (name.StartsWith(".") && hostWithoutWidth.EndsWith(name)))
                    return true;
            }

            return false;
        }

        public bool UseCertificateValidation
        {
            get { return _useCertificateValidation; }
            private set { _useCertificateValidation = value; }
        }

        /// <summary>
        /// Checks each chain element in order, starting with the leaf, and returns true at the
        /// first certificate whose thumbprint or SHA-256 digest is in the list; the comparison
        /// ignores case.
        /// </summary>
        public bool ChainHasTrustedThumbprint(X509Chain chain)
        {
            var chainElements = chain.ChainElements.GetEnumerator();
            while (chainElements.MoveNext())
            {
                var cert = chainElements.Current.Certificate;
                var hash1 = cert.Thumbprint.ToUpper();
                var hash2 = ComputeSha256Hex(cert).ToUpper();

                // if cert is signature match
                if (CertificateThumbprintValidation(hash1))
                    return true;

                if (CertificateThumbprintValidation(hash2))
                    return true;
            }
            return false;
        }

        private bool CertificateThumbprintValidation(string hash)
        {
            foreach (var x in _branding_net_certificates_thumbprint)
            {
                if (hash.Equals(x, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            return false;
        }


        internal static string ComputeSha256Hex(X509Certificate2 cert)
        {         
            byte[] hash;
            using (var sha256 = new SHA256Managed())
            {
                hash = sha256.ComputeHash(cert.RawData);
            }

            return hash.Aggregate(string.Empty, (current, hashByte) => current + hashByte.ToString("x2"));
        }

        private string ExtractHost(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            string result = url;
            // The last colon is taken as the port separator, so "a.b:443" becomes "a.b". With no
            // colon, or a single colon at index 0, the input is returned unchanged.
            int separator = url.LastIndexOf(':');
            if (separator > 0)
            {
                result = url.Substring(0, separator);
            }

            return result;
        }
    }
}
