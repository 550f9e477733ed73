namespace App.Panels
{
    /// <summary>
    /// The branding company's terminal mode as the account details panel reads it: in the "plain" company mode the
    /// panel's account link is forced on and locked. Nothing of this terminal's settings or login names such a mode
    /// (no branding flag carries it), so it is off and the link button stays free.
    /// </summary>
    public static class CompanyInfo
    {
        public static bool IsCompanyPlain()
        {
            return false;
        }
    }
}
