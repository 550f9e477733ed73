using System.Reflection;

namespace ClientApi.api.panels
{
	/// <summary>
	/// Определяет методы взаимодействия с окном приложения
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum WindowState
	{
		/// <summary>
		/// Empty is zero, so an unset WindowState equals it. Adding members anywhere but the end
		/// shifts the numeric values of the members after them.
		/// </summary>
		Empty,

		/// <summary>
		/// Восстановить окно в предыдущее состояние.
		/// </summary>
		Normal,

		/// <summary>
		/// Максимизировать окно.
		/// </summary>
		Maximize,

		/// <summary>
		/// Свернуть в панель задач.
		/// </summary>
		Minimize,

		/// <summary>
		/// Полноэкранный режим окна.
		/// </summary>
		FullScreen,

		/// <summary>
		/// Закрыть.
		/// </summary>
		Close
	}
}
