/*
 * Translates between a data vendor's connection settings and a live/demo ConnectionType.
 * GetConnectionType reads a vendor-specific entry from a property list and classifies it.
 * CreateConnectionProperty builds the entry that represents a given type for a vendor. Both switch
 * on exact, case-sensitive vendor names. The reader knows five vendors but the builder only three,
 * so not every readable vendor can have its property created here.
 */
using System.Collections;

using Charting;

using com.TalnoNor.Trading.DataVendors;

using AccountType = com.TalnoNor.Trading.cache.AccountSeal;

namespace App.Symbols
{
    public class ConnectionResolver
    {
        /// <summary>
        /// A vendor name matching no case, including null, leaves the result as Unknown.
        /// </summary>
        public static ConnectionType GetConnectionType(string vendorName, ArrayList properties)
        {
            ConnectionType connectionType = ConnectionType.Unknown;

            switch (vendorName)
            {
                case "LMAX":
                    // LMAX stores an account type value rather than text, and anything other than
                    // Live is treated as Demo.
                    AccountType accountType = (AccountType)DynProperty.GetValue(properties, "property.accountType");
                    if (accountType == AccountType.Live)
                    {
                        connectionType = ConnectionType.Live;
                    }
                    else
                    {
                        connectionType = ConnectionType.Demo;
                    }

                    break;
                case "FXCM":
                    {
                        string text = DynProperty.GetValue(properties, "connection") as string;
                        // Case-insensitive substring test: "Real" or "REAL account" gives Live,
                        // while a missing entry, a non-string value or any other text gives Demo.
                        if (text != null && text.ToLower().Contains("real"))
                        {
                            connectionType = ConnectionType.Live;
                        }
                        else
                        {
                            connectionType = ConnectionType.Demo;
                        }
                    }

                    break;
                case "Oanda":
                    {
                        string text = DynProperty.GetValue(properties, "connection") as string;
                        if (text != null && text.ToLower().Contains("real"))
                        {
                            connectionType = ConnectionType.Live;
                        }
                        else
                        {
                            connectionType = ConnectionType.Demo;
                        }
                    }

                    break;
                case "CQG":
                    {
                        // CQG and "Oanda v2.0" read the key "Connection" with a capital C, whereas
                        // FXCM and Oanda read "connection".
                        string text = DynProperty.GetValue(properties, "Connection") as string;
                        if (text != null && text.ToLower().Contains("real"))
                        {
                            connectionType = ConnectionType.Live;
                        }
                        else
                        {
                            connectionType = ConnectionType.Demo;
                        }
                    }

                    break;
                case "Oanda v2.0":
                    {
                        string text = DynProperty.GetValue(properties, "Connection") as string;
                        if (text != null && text.ToLower().Contains("real"))
                        {
                            connectionType = ConnectionType.Live;
                        }
                        else
                        {
                            connectionType = ConnectionType.Demo;
                        }
                    }

                    break;
            }

            return connectionType;
        }

        /// <summary>
        /// Returns null for every vendor except LMAX, FXCM and Oanda, including CQG and "Oanda
        /// v2.0", which GetConnectionType does read, so callers must handle null.
        /// </summary>
        public static DynProperty CreateConnectionProperty(string vendorName, ConnectionType connectionType)
        {
            DynProperty property = null;

            switch (vendorName)
            {
                case "LMAX":
                    // Only Live maps to the Live account type; Demo and Unknown both produce Demo.
                    property = new DynProperty("property.accountType",
                                  connectionType == ConnectionType.Live ? AccountType.Live : AccountType.Demo,
                                  185, "property.General")
                    {
                        ValueType = 0x0
                    };
                    break;
                case "FXCM":
                    // "Real" is read back as Live by GetConnectionType's case-insensitive "real"
                    // test, and "Demo" contains no "real", so the round trip keeps the type for
                    // Live and Demo.
                    property = new DynProperty("connection", connectionType == ConnectionType.Live ? "Real" : "Demo",
                                  27, "property.General");
                    break;
                case "Oanda":
                    // This property is named "connection", matching the lowercase key that
                    // GetConnectionType reads for "Oanda".
                    property = new DynProperty("connection", connectionType == ConnectionType.Live ? "Real" : "Demo",
                                  27, "property.General");
                    break;
            }

            return property;
        }
    }
}
