/*
 * Declares consumers that apply a RulesSet and providers that return a Hashtable.
 */
using System.Collections;
using com.TalnoNor.Trading;

namespace Rules
{
    public interface IRulesConsumer
    {
        void ApplyRules(RulesSet ruleSet);
    }

    public interface IHashtableProvider
    {
        Hashtable GetHashtable();
    }
}
