using System;

namespace TradeCluster
{
    /// <summary>
    /// What the cluster login asks the user through the terminal's screens: whether to change a
    /// password the server says must change, a message box (text, caption), and the code of an
    /// additional verification. Unset, the login goes on without asking where it can and fails
    /// where it cannot.
    /// </summary>
    public static class ClusterCallbacks
    {
        public static Func<bool> m_onMustChangePasswordProcedure;

        public static Action<string, string> m_onTokenInvalidAndShowMessage;

        public static Func<InputVerificationInfo, VerificationResult> m_onAdditionalVerification;
    }
}
