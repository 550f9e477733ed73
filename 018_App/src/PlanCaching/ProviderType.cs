/*
 * Provider types. Default is zero and carries a short Description string.
 */
namespace PlanCaching
{
    enum ProviderType
    {
        [System.ComponentModel.Description("bp")]
        Default = 0
    }
}
