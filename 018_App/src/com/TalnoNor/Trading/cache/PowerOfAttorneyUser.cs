/*
 * Describes a power-of-attorney user as a login and a numeric id read from a JSON list. Parse
 * returns an empty list for empty input, and when deserialization throws it logs the raw JSON and
 * the error instead of passing the exception on.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using Core.Json;

namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class PowerOfAttorneyUser
    {
        public string login;

        public long id;

        public static List<PowerOfAttorneyUser> Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
                return new List<PowerOfAttorneyUser>();

            try
            {
                return JsonHelper.Deserialize<List<PowerOfAttorneyUser>>(json);

            }
            catch (Exception ex)
            {
                Utils.Log("PowerOfAttorneyUser", "Can't parse json " + json + " ::" + ex.Message);
            }

            return new List<PowerOfAttorneyUser>();
        }
    }
}
