/*
 * Exposes, as static members, the vendor's display names, its login settings, its metadata and a
 * factory for its sessions. The static constructor registers the report factory before any of
 * these members runs.
 */
namespace Vendor
{
    using com.TalnoNor.Trading;
    using Gateway;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using LorbeVik.Cache.Routes;
    using LorbeVik.Connection;
    using TalnoNor.Messages;
    using TradeHistory;
    using txtUsernameHint = Charting.DynProperty;
    using VendorConnection = TradingGateway.VendorGateway;
    using VendorSession = Connections.TradeSession;

    [Obfuscation(ApplyToMembers=true, Exclude=true)]
    [Vendor]
    public class VendorServices
    {
        /// <summary>
        /// The full log panel rebuilds the protocol's logged messages from their JSON form through
        /// the factory the plug-in registers.
        /// </summary>
        static VendorServices()
        {
            Reports.ReportBase.RegisterFactory();
        }

        public static ArrayList GetConnectionParameters()
        {
            // Each entry is a connection setting shown in the General group, ordered by
            // SortIndex; "password" and "passwordNew" share order 1.
            return new ArrayList { 
                new txtUsernameHint("user", "", 3, "property.General") { SortIndex = 0 }, new txtUsernameHint("password", "", 50, "property.General") { SortIndex = 1 }, new txtUsernameHint("passwordNew", "", 0xdb, "property.General") { SortIndex = 1 }, new txtUsernameHint("hostName", "", 0xc9, "property.General") { SortIndex = 2 }, new txtUsernameHint("useSSL", false, 4, "property.General") { 
                    SortIndex = 3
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
                // Builds a new array on each call; the third name is the RouteNames value -200
                // turned to text, and GetVendorMetaData repeats the same three names, so the two
                // lists must be kept in step.
                return new string[] { "PFSX I", "SelviFen", ((RouteNames)(-200)).ToString() };
            }
        }

        public static VendorSession CreateVendorInstance(string name, ServerConnectionMode mode)
        {
            try
            {
                // Any exception while building the gateway is swallowed and reported as a null
                // session, so callers must check for null.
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
            data.VendorNames = new string[] { "PFSX I", "SelviFen", ((RouteNames)(-200)).ToString() };
            // Leaves screenMode at the enum's zero value.
            data.screenMode = default(LoginScreenMode);
            return data;
        }
    }
}
