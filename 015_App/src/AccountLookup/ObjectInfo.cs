namespace AccountLookup
{
    /// <summary>
    /// What a node of the account lookup's tree carries: the account, user, group or MAM group it
    /// stands for and its caption; a group header (ObjectInfo(true)) carries no object. UserID ties
    /// account nodes to their user's node; Logged marks the node of the signed-in user.
    /// </summary>
    public class ObjectInfo
    {
        public object Object { get; set; }
        public string ObjectName { get; set; }
        public bool IsGroup { get; set; }
        public string UserID { get; set; }
        public bool Logged { get; set; }

        public ObjectInfo(object obj, string name)
        {
            Object = obj;
            ObjectName = name;
        }

        public ObjectInfo(object obj, bool isGroup, string name)
            : this(obj, name)
        {
            IsGroup = isGroup;
        }

        public ObjectInfo(bool isGroup)
        {
            IsGroup = isGroup;
        }
    }
}
