using System.Reflection;

namespace Runtime.Script
{
    /// <summary>
    /// Базовый класс для создания скриптов
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class NETMacros : CSharpScript
    {
        /// <summary>
        /// Если нестандартный конструктор, не забудте вызвать этот базовый конструктор.
        /// Он проставит признак типа проекта.
        /// </summary>
        public NETMacros()
        {
            // The guard makes the constructor body run once even if a derived constructor calls it
            // again; it marks the project as a macro.
            if (!_inited)
                _inited = true;
            else
                return;

            SetProjectType(Shared.ProjectType.Macros);
        }

        /// <summary>
        /// Данная функция выполняется один раз при выполнении макрорекомендации
        /// </summary>
        public virtual void Execute()
        {
            return;
        }
    }
}
