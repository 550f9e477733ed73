namespace InstrumentData
{
    /// <summary>An instrument cache that keeps the user's lists as well (its store of them).</summary>
    public interface UserListInstrumentsCache
    {
        UserListStore GetUserListStore();
    }
}
