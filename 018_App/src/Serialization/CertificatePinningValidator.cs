/*
 * Validate decides whether a server certificate is accepted. It accepts when there is no branding
 * configuration or when validation is turned off. Otherwise the host must be allowed and the chain
 * must hold a trusted thumbprint, and each rejection goes through OnCertificateError.
 */
using Charting;
using Dialogs;
using OrderTypes;
using TradeHistory;
using com.TalnoNor.Trading.util;

namespace Serialization
{
	public static class CertificatePinningValidator
	{
		public static bool Validate(string host, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain)
		{
			BrandingNetPolicy certificatePinning = BrandingManager.Instance?.Configuration;

			if (certificatePinning == null)
				return true;

			if (!certificatePinning.UseCertificateValidation)
				return true;

            if (!certificatePinning.IsHostAllowed(host))
            {
                OnCertificateError("No match domain names.");
                return false;
            }

			if (!certificatePinning.ChainHasTrustedThumbprint(chain))
            {
                OnCertificateError("No valid thumbprint.");
                return false;
            }

			return true;
		}

		/// <summary>
		/// Logs the reason and shows a localized warning box from any thread; the box text is the
		/// same for both reasons, and only the log records which check failed.
		/// </summary>
		static void OnCertificateError(string reason)
        {
            Utils.LogError("Certificate Pinning", reason, QuoteField2.Error);
            MessageBoxes.ShowMessageThreadSafe(Localization2.Translate("CertificatePinning.Error.Text"), Localization2.Translate("CertificatePinning.Error.Header"), PromptButtons.OK, PromptIcon.Warning);
        }
    }
}
