using Runtime.Script;
using System;
using IProjectInfo = App.Scripting.IModuleInfo;

namespace Screens
{
    /// <summary>
    /// Сведения о файле модуля.
    /// </summary>
    public class ModuleInfo : IProjectInfo
    {
        /// Имя модуля (если файл открыт в модуле, например, это может быть название торговой системы или индикатора).
        public string Name { get; private set; }

        /// Имя файла (только имя без пути к папке)
        public string FileName { get; private set; }

        /// Язык программирования, на котором написан модуль.
        public Runtime.Shared.ProgramLanguage ModuleLanguage { get; private set; }

        /// Тип файла (необходим для корректной загрузки файлов хранения разных пользовательских данных).
        public Runtime.Shared.ProjectType ModuleType { get; private set; }

        /// Строковое представление для типа файла.
        public string ModuleTypeName { get; private set; }

        /// Комментарий к файлу торговой системы
        public string Comments { get; private set; }

        /// Версия данных в файле
        public string Version { get; private set; }

        /// Автор файла
        public string Author { get; private set; }

        /// Компания, в которой работает автор файла
        public string Company { get; private set; }

        /// Копирайт файла
        public string Copyright { get; private set; }

        /// Дата создания файла
        public DateTime DateOfCreation { get; private set; }

        /// Дата, по истечении которой файл становится недоступным
        public DateTime ExpirationDate { get; private set; }

        /// Пароль для доступа к скрипту
        public string Password { get; private set; }

        /// Тип графической панели (если файл - публичная графическая панель).
        public PanelType PanelType { get; private set; }

        /// Текст описания файла (если файл - публичная графическая панель).
        public string AllItemsDescription { get; private set; }

        /// Тип настраиваемого столбца (если файл - настраиваемый столбец).
        public CustomColumnType CustomColumnType { get; private set; }

        /// Тип сортировщика (если файл - сортировщик).
        public CustomSortType CustomSortType { get; private set; }

        /// Язык программирования последнего сохранения в редакторе
        public Runtime.Shared.ProgramLanguage ExanLanguage { get; set; }

        /// <summary>
        /// Private so instances come only from Create; the constructor fills every string with an
        /// empty string so readers need no null checks. ExpirationDate is left at
        /// DateTime.MinValue, and PanelType, CustomColumnType and CustomSortType at their enums'
        /// zero values.
        /// </summary>
        private ModuleInfo()
        {
            Name = string.Empty;
            FileName = string.Empty;
            ModuleLanguage = Runtime.Shared.ProgramLanguage.Unknown;
            ModuleType = Runtime.Shared.ProjectType.Unknown;
            ModuleTypeName = string.Empty;
            Comments = string.Empty;
            Version = string.Empty;
            Author = string.Empty;
            Company = string.Empty;
            Copyright = string.Empty;
            // Creation date defaults to the moment of construction in UTC, not local time, so each
            // instance gets a distinct timestamp.
            DateOfCreation = DateTime.UtcNow;
            Password = string.Empty;
            AllItemsDescription = string.Empty;
            // ExanLanguage is the only property with a public setter, so it can change after
            // creation; it starts as Unknown like ModuleLanguage.
            ExanLanguage = Runtime.Shared.ProgramLanguage.Unknown;
        }

        /// <summary>
        /// Создаёт экземпляр сведений о модуле.
        /// </summary>
        /// <param name="type">Тип пректа.</param>
        /// <param name="name">Имя проекта.</param>
        /// <param name="fileName">Имя файла проекта.</param>
        public static IProjectInfo Create(Runtime.Shared.ProjectType type, string name, string fileName)
        {
            // Object-initializer values run after the private constructor, so type, name and file
            // name overwrite its defaults while every other property keeps them. Null name or
            // fileName is stored as given, replacing the empty-string default.
            return new ModuleInfo { ModuleType = type, Name = name, FileName = fileName };
        }
    }
}
