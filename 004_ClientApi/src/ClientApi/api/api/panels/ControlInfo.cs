/*
 * A serializable description of a control with a name, a type string, a GUID string, enabled and
 * visible flags, and a Parent link that is null unless set.
 */
using ClientApi.api.ResponseModel;
using System;

namespace ClientApi.api.api.panels
{
    [Serializable]
    public class ControlInfo
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string GUID { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        public ControlInfo Parent { get; set; }
    }
}
