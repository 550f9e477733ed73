using System.Collections.Generic;
using System.Linq;

namespace Menus.TemplatesSection
{
    /// <summary>
    /// The chart templates as the template commands read them: the program's template store's saved templates.
    /// </summary>
    internal static class TemplateRepositoryNames
    {
        extension(global::Accounts.TemplateStore store)
        {
            public List<global::ChartTemplates.TemplateDescription> GetTemplates() => store.Templates.ToList();
        }
    }
}
