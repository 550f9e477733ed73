using System;
using Charting;
using OrderTypes;

namespace OrderEntry2
{
    /// <summary>
    /// The MAM manager's listeners on the session's account groups, under the names it registers them
    /// by: each one is the matching event of the session's group manager (UserSession.GetGroupManager()),
    /// which raises them when a group is created, renamed or removed and when an account joins or
    /// leaves a group.
    /// </summary>
    public static class MamGroupListeners
    {
        public static void AddGroupAddedListener(this UserSession session, AccountGroupHandler handler)
        {
            session.AccountGroups.GroupCreated += handler;
        }

        public static void RemoveGroupAddedListener(this UserSession session, AccountGroupHandler handler)
        {
            session.AccountGroups.GroupCreated -= handler;
        }

        public static void AddGroupRemovedListener(this UserSession session, AccountGroupHandler handler)
        {
            session.AccountGroups.GroupRemoved += handler;
        }

        public static void RemoveGroupRemovedListener(this UserSession session, AccountGroupHandler handler)
        {
            session.AccountGroups.GroupRemoved -= handler;
        }

        public static void AddAccountAddedListener(this UserSession session, AccountHandler handler)
        {
            session.AccountGroups.AccountAdded += handler;
        }

        public static void RemoveAccountAddedListener(this UserSession session, AccountHandler handler)
        {
            session.AccountGroups.AccountAdded -= handler;
        }

        public static void AddAccountRemovedListener(this UserSession session, AccountHandler handler)
        {
            session.AccountGroups.AccountRemoved += handler;
        }

        public static void RemoveAccountRemovedListener(this UserSession session, AccountHandler handler)
        {
            session.AccountGroups.AccountRemoved -= handler;
        }

        // The rename listener is an OrderEntry2.RenameHandler; the manager's event takes the same
        // (old name, new name) shape as a RenameEventHandler, made on the listener's own target and
        // method so that removing an equal listener removes it.
        public static void AddGroupRenamedListener(this UserSession session, RenameHandler handler)
        {
            session.AccountGroups.GroupRenamed += ToRenameEventHandler(handler);
        }

        public static void RemoveGroupRenamedListener(this UserSession session, RenameHandler handler)
        {
            session.AccountGroups.GroupRenamed -= ToRenameEventHandler(handler);
        }

        private static RenameEventHandler ToRenameEventHandler(RenameHandler handler)
        {
            return (RenameEventHandler)Delegate.CreateDelegate(typeof(RenameEventHandler), handler.Target, handler.Method);
        }
    }
}
