using System.Collections.Generic; 
using System.Windows.Forms; 
using System.Drawing.Printing;

namespace Actions
{
    /// <summary>
    /// класс, содержит необходимую для экспорта в pdf информацию
    /// </summary>
    public class ExportData
    {
        /// <summary>
        /// Параметры шапки документа
        /// </summary>
        public Dictionary<string, string> HeaderInfo;

        /// <summary>
        /// Список таблиц
        /// </summary>
        public List<ExportTable> Tables = new List<ExportTable>();

        /// <summary>
        /// Экземпляр класса, хранящего параметры для экспорта в PDF
        /// </summary>
        /// <param name="DictParameters">Экспортируемые параметры</param>
        public ExportData(Dictionary<string, string> DictParameters)
        {
            // Keeps the caller's dictionary; later changes to it show in the header.
            HeaderInfo = DictParameters;
        }
    }
}
