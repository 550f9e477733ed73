/*
 * Declares result, response, action, environment and query-state codes. Success is 0 wherever it
 * appears, and failure or unset cases mostly use -1.
 */
using System.Reflection.Emit;
using System.Reflection;
using System;
using System.ComponentModel;

namespace com.TalnoNor.Trading.WebCA
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    enum LoginResultCode
    {
        Failed = -1,
        Success = 0,
        FirstLogin = 2
    }

    /// <summary>
    /// Members are listed out of numeric order, which has no effect because each value is explicit.
    /// None has no Description, so a Description lookup finds nothing for it.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum WebCAResponseCode
    {
        [Description("WebCAResponseCode.InvalidPassword")]
        InvalidPassword = 300,
        [Description("WebCAResponseCode.PasswordLocked")]
        PasswordLocked = 307,
        [Description("WebCAResponseCode.InvalidAccount")]
        InvalidAccount = 502,
        [Description("WebCAResponseCode.TwoFactorAuthFailure")]
        TwoFactorAuthFailure = 508,
        [Description("WebCAResponseCode.Success")]
        Success = 0,
        None = -1
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    enum CreateInstanceResultCode
    {
        Success = 0,
        Failed = -1,
        HasBeenCreate = 1
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    enum ResultCode
    {
        Failed = -1,
        Success = 0
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    enum CertificateActionType
    {
        [Description("ApplyCert")]
        ApplyCert = 1,
        [Description("RenewCert")]
        RenewCert = 2,
        [Description("DeleteCert")]
        DeleteCert = 3,

        None = -1
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    enum WebCAEnvironmentType
    {
        /// <summary>
        /// As the first implicit member this is 0, so default(WebCAEnvironmentType) and any unset
        /// field hold it. The two members after it become 1 and 2.
        /// </summary>
        [Obsolete("Not supported anymore")]
        UnsupportedTestEnvironment = 0,
        ProductionEnvironment,
        TestEnvironment
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    enum WebCaQueryStateResult
    {
        /// <summary>
        /// Later members count up from -1, so HasSertificate is 0 and CertificateNotActivated is 4.
        /// Inserting a member here shifts every later value.
        /// </summary>
        GetError = -1,
        HasSertificate,
        NoSertificate,
        HasSertificateButItIsExpiringSoon,
        InvalidSertificate,
        CertificateNotActivated
    }
}
