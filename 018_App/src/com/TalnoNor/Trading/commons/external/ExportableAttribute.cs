using System.Reflection;

namespace com.TalnoNor.Trading.commons.external
{
    /// <summary>
    /// It instructs the serializer which classes should be imported/exported
    /// and which should be skipped.
    /// 
    /// Usage:
    /// <br>[Exportable(true)] class A</br>
    /// <br>[Exportable(false)] class B</br>
    /// <br>[Exportable()] </br>
    /// <br>*** is equal to [Exportable(true)] ***</br>
    /// <br>class C </br>
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ExportableAttribute : System.Attribute
    {
        private bool FExportable;
        public bool Exportable
        {
            get
            {
                return FExportable;
            }
        }

        /// <summary>
        /// The attribute is kept on the class only, is not inherited, and may appear once per
        /// class.
        /// </summary>
        public ExportableAttribute(bool isExportable)
        {
            FExportable = isExportable;
        }

        /// <summary>
        /// Omitting the argument means exportable, the same as passing true.
        /// </summary>
        public ExportableAttribute() : this(true)
        {
        }
    }
}
