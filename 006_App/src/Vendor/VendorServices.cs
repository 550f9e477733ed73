namespace Vendor
{
    using AdditionalProperties;
    using com.TalnoNor.Trading;
    using Gateway;
    using Messages3;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using LorbeVik.Cache.Routes;
    using TalnoNor.Messages;

    [Obfuscation(ApplyToMembers=true, Exclude=true)]
    public class VendorServices
    {
        public static ArrayList GetConnectionParameters()
        {
            // Each entry is a connection setting shown in the General group, ordered by
            // PropertySortOrder; "password" and "passwordNew" share order 1.
            return new ArrayList { 
                new txtUsernameHint("user", "", 3, "property.General") { PropertySortOrder = 0 }, new txtUsernameHint("password", "", 50, "property.General") { PropertySortOrder = 1 }, new txtUsernameHint("passwordNew", "", 0xdb, "property.General") { PropertySortOrder = 1 }, new txtUsernameHint("hostName", "", 0xc9, "property.General") { PropertySortOrder = 2 }, new txtUsernameHint("useSSL", false, 4, "property.General") { 
                    PropertySortOrder = 3
                }
             };
        }

        private static Dictionary<int, string> GetMessagesDictionary()
        {
            return TradeMessageBase.FieldNames;
        }

        public static string[] VendorNames
        {
            get
            {
                // These names must stay identical to the list in GetVendorMetaData, which builds
                // its own copy.
                return new string[] { "PFSX I", "SelviFen", ((RouteNames)(-200)).ToString() };
            }
        }

        public static VendorSession CreateVendorInstance(string name, int mode)
        {
            // A constructor failure is swallowed and reported as null, so callers must check for
            // null rather than catch.
            try
            {
                return new VendorConnection(name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static VendorMetaData GetVendorMetaData()
        {
            VendorMetaData data = new VendorMetaData();
            // Kept in step with VendorNames; a change to one list must be made in the other.
            data.VendorNames = new string[] { "PFSX I", "SelviFen", ((RouteNames)(-200)).ToString() };
            data.screenMode = default(LoginScreenMode);
            return data;
        }
    }
}
