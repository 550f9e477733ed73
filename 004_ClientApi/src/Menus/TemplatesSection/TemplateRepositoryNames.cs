using System.Collections.Generic;
using System.Linq;

namespace Menus.TemplatesSection
{
    /// <summary>
    /// The chart templates as the template commands read them: the program's template store (TemplateStore.Instance)
    /// and its saved templates, each with its name.
    /// </summary>
    internal static class TemplateRepositoryNames
    {
        extension(global::Accounts.TemplateStore store)
        {
            public static global::Accounts.TemplateStore GetInstance() => global::Accounts.TemplateStore.Instance;

            public List<global::ChartTemplates.TemplateDescription> GetTemplates() => store.Templates.ToList();
        }

        extension(global::ChartTemplates.TemplateDescription template)
        {
            public string Name => template.name;
        }
    }
}
