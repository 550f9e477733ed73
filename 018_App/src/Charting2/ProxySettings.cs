using System;
using com.TalnoNor.Trading.util;

namespace Charting2
{
  public class ProxySettings
  {
    public readonly bool IsAuMode;
    public readonly string ProxyAddress;
    public readonly string ProxyUser;
    public readonly string ProxyPassword;
    public readonly bool UseSsl;
    public readonly bool UseHttp;

    public ProxySettings(
      string proxyAddress,
      string proxyUser,
      string proxyPassword,
      bool useSSL,
      bool auMode,
      bool useHTTP)
    {
      this.ProxyAddress = proxyAddress;
      this.ProxyPassword = proxyPassword;
      this.ProxyUser = proxyUser;
      this.UseSsl = useSSL;
      this.IsAuMode = auMode;
      this.UseHttp = useHTTP;
    }

    public ProxySettings(bool useSSL)
      : this(string.Empty, string.Empty, string.Empty, useSSL, false, false)
    {
    }

    public static ProxySettings Default => new ProxySettings(false);

    public static ProxySettings CreateForConnection(string connectTo)
    {
      bool useSSL = !string.IsNullOrEmpty(connectTo) && connectTo.StartsWith("https://");
      if (!Utils.ayja)
        return new ProxySettings(useSSL);
      // The address joins Utils.ayjc and Utils.ayje with a colon, and UseHttp stays false on both
      // paths.
      return new ProxySettings(Utils.ayjc + ":" + Utils.ayje.ToString(), Utils.ayjf, Utils.ayjg, useSSL, Utils.ayjb, false);
    }
  }
}
