/*
 * Carries one panel item's panel name, GUID, item name and action names as get-only properties
 * that only the constructor assigns.
 */
namespace ClientApi.executors.panels.model
{
    #region Using directives
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    #endregion

    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class ActionsContainer
    {
        public ActionsContainer(String panelName,String guid, String itemName, List<string> actionNames)
        {
            PanelName = panelName;
            GUID = guid;
            ItemName = itemName;
            // A null actionNames leaves ActionNames null; otherwise the list is copied, so later
            // changes to the caller's list do not show here.
            if(actionNames!=null)
                ActionNames = new List<string>(actionNames);
        }

        public String PanelName
        {
            get;
        }

        public String GUID
        {
            get;
        }

        public String ItemName
        {
           get;
        }

        public List<string> ActionNames
        {
            get;
        }
    }

}
