using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EntitlementSubscriptions
{
    /// <summary>
    /// The products panel's document step: the documents a product asks the user to sign, as the panel's
    /// sign-documents pages (name and page), and the subscription with the documents he signed. The pages
    /// do not hand back what the user typed, so the signed documents go out as the server sent them
    /// (matched by name); with no documents the subscription is sent without any.
    /// </summary>
    public partial class ProductManager
    {
        private readonly ConcurrentDictionary<int, List<ContentItem>> documentsByProduct = new ConcurrentDictionary<int, List<ContentItem>>();

        public async Task<List<App.Panels.SignDocumentsItem>> GetEntitlementsAsync(int productId)
        {
            List<ContentItem> documents = await GetDocumentsAsync(productId);
            documentsByProduct[productId] = documents;
            return documents.Select(document => new App.Panels.SignDocumentsItem(document.Name, document.Content)).ToList();
        }

        public void Subscribe(int productId, List<App.Panels.SignDocumentsItem> signed)
        {
            List<ContentItem> documents = null;
            if (signed != null && signed.Count > 0 && documentsByProduct.TryGetValue(productId, out List<ContentItem> known))
            {
                HashSet<string> names = new HashSet<string>(signed.Select(item => item.GetName()));
                documents = known.Where(document => names.Contains(document.Name)).ToList();
            }
            Task.Run(() => SubscribeAsync(productId, documents));
        }
    }
}
