namespace ListData
{
    /// <summary>One of the user's lists as the server answers the user list request (an item of its answer).</summary>
    public class UserListItem
    {
    }
}
