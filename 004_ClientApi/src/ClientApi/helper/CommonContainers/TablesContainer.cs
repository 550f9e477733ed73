/*
 * Wraps a list of TableData whose Tables list starts empty rather than null, so tables can be
 * added straight away.
 */
namespace ClientApi.helper.CommonContainers
{
    using System.Collections.Generic;

    [System.Reflection.Obfuscation(
        Exclude = true,
        ApplyToMembers = true,
        StripAfterObfuscation = false)]
    public class TablesContainer
    {
        public List<TableData> Tables { get; set; } = new List<TableData>();
    }
}
