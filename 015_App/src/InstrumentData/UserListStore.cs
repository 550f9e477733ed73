using System.Collections.Generic;
using System.Threading.Tasks;

namespace InstrumentData
{
    /// <summary>The user's lists an instrument cache keeps, in the order they came.</summary>
    public class UserListStore
    {
        private readonly List<ListData.UserListItem> lists = new List<ListData.UserListItem>();

        public Task AddAsync(ListData.UserListItem list)
        {
            lock (lists)
            {
                lists.Add(list);
            }
            return Task.CompletedTask;
        }
    }
}
