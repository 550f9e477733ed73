using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using com.TalnoNor.Trading.controls.element.Browsers;

namespace com.TalnoNor.Trading.commons.external
{
	/// <summary>
	/// Base contract for every plug-in panel. All the extended interfaces below derive from it, so
	/// a panel that implements several of them still exposes one Content control and one Dispose.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface IExternalComponent : IDisposable
	{
		Icon IconImage { get; }
		string ComponentName { get; }
		string PanelHeader { get; }
		/// <summary>
		/// Read-only through the interface, so the host cannot swap the control; the component
		/// decides what is shown.
		/// </summary>
		Control Content { get; }
		/// <summary>
		/// Takes nothing and returns nothing, so a failure while filling the panel can only surface
		/// as an exception.
		/// </summary>
		void Populate();
	}

	/// <summary>
	/// This interface is used in cases when component need custom docking behaviour.
	/// <br>Attach position, window docked state such as document, dockLeft, dockRight, dockBottom.</br>
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface IExternalComponentDefaultLocation : IExternalComponent, IDisposable
	{
		/// <summary>
		/// Preffered AttachedState. 
		/// </summary>
		AttachedState AttachedState { get; }

		/// <summary>
		/// Default DockState for AttachedState = Document.
		/// </summary>
		DockState DefaultDockState { get; }
	}

	/// <summary>
	/// This interface is used to provide automatic MenuItem creation in MainMenu. 
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface IExternalComponentInMainMenu : IExternalComponent, IDisposable
	{
		/// <summary>
		/// Select which Main menu items will be used.
		/// </summary>
		MainMenuItem MainMenuItem { get; }

		/// <summary>
		/// Select position of new IExternalComponent.
		/// </summary>
		MainMenuPosition MainMenuPosition { get; }

		/// <summary>
		/// Enum with supported pictures
		/// </summary>
		MainMenuPicture MainMenuPicture { get; }
	}

	/// <summary>
	/// Component that recieve/send account or symbol making probable the synchronization of different linkable components.
	/// Accounts and symbols can be send by event. 
	/// <br> When component recieve company and symbol then method *LinkingIn* is called. Opposite way when component send values by event *AccountLinkingOut/TickerLinkingOut*. </br>
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface ILinkableComponent : IExternalComponent, IDisposable
	{
		/// <summary>
		/// Defines whether component can process account-related information.
		/// </summary>
		bool AllowAccountLinking { get; }
		/// <summary>
		/// Defines whether component can process symbol-related information.
		/// </summary>
		bool AllowSymbolLinking { get; }

		/// <summary>
		/// Incoming account from another linkable components.
		/// </summary>
		/// <param name="account">Recieved account information.</param>
		/// <remarks>
		/// Company accept true company, including empty string.
		/// </remarks>
		void AccountLinking_In(string account);
		/// <summary>
		/// Incoming symbol information from another linkable components.
		/// </summary>
		/// <param name="symbol">Recieved symbol.</param>
		void SymbolLinking_In(string symbol);

		/// <summary>
		/// Event to report about changed account-related information.
		/// <br>Company should return empty string in case of default value.</br> 
		/// </summary>
		event LinkableValueHandler AccountLinkingOut;
		/// <summary>
		/// Event to report about changed symbol-related information.
		/// </summary>
		event Action<LorbeVik.Cache.Instruments.InstrumentDescription> SymbolLinkingOut;
	}

	/// <summary>
	/// Component that reflect changing of locale. Locale is changed by method Localize.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface ILocalizableComponent : IExternalComponent, IDisposable
	{
		/// <summary>
		/// The locale arrives as a plain string, and an interface cannot check it, so an
		/// implementation has to cope with an unknown or empty value itself.
		/// </summary>
		void Localize(string newLocale);
	}

	/// <summary>
	/// This interface is used for components using settings (pressing the right mouse button or the *Settings* button).
	/// <br>GetSettings - sends what settings component has, ApplySettings recieves new settings from settings window. </br>
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface ISettingsComponent : IExternalComponent, IDisposable
	{
		/// <summary>
		/// GetSettings and ApplySettings use the same SettingItem list type, so items handed out
		/// here can be edited and passed back to ApplySettings.
		/// </summary>
		List<global::Runtime.Script.Settings.SettingItem> GetSettings();
		void ApplySettings(List<global::Runtime.Script.Settings.SettingItem> settings);
	}

	/// <summary>
	/// Интерфейс для объявления Total свойства для таблицы.
	/// <br>Примеры компонентов использующих этот интерфейс: 'История ордеров', 'Исполнения'. </br>
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface ITableUpdateComponent
	{
		/// <summary>
		/// Пересчёт всех Total чисел в таблице.
		/// </summary>
		void RecalculateTotal();
		/// <summary>
		/// Обновление Total строки в таблице.
		/// </summary>
		void UpdateTotal();
	}

	/// <summary>
	/// This interface is used to give access to top toolbar added in UCExternalComponent component.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface IToolbarComponent
	{
		/// <summary>
		/// Defines visibility of toolbar on components. If the ToolBar is added to component the default value is false, otherwise it's *true*. 
		/// </summary>
		bool ShowToolBar { get; set; }
	}

	/// <summary>
	/// This interface is used to provide link to terminal runtime engine.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface ITradeComponent : IExternalComponent, IDisposable
	{
		/// <summary>
		/// Has a setter, so the host can assign the engine after construction. Until then it holds
		/// whatever the implementation initialises it to.
		/// </summary>
		global::Runtime.Script.NETSDK PlatformEngine { get; set; }
	}


	/// <summary>
	/// This interface is used by settings control. Applies settings from control.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public interface IUpdateSettingsComponent
	{
		/// <summary>
		/// Carries only the lots flag; no other setting travels through this call.
		/// </summary>
		void UpdateSettings(bool showLots);
	}

	/// <summary>
	/// This interface is used for components, that want to save their state in XML-strucrute (UCExternalComponent). 
	/// When UCExternalComponent is to be saved or applied as template, it calls methods with corresponding parameters. 
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal interface IXmlSettingsComponent
	{
		/// <summary>
		/// Returns XML-participle that describes state of component. 
		/// </summary>
		/// <returns>XML structure with configuration of component.</returns>
		XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate);

		/// <summary>
		/// Applies component configuration from XML-structure. 
		/// </summary>
		/// <param name="element">XML-structure with component configuration</param>
		void SetXmlSettings(XmlElement element);

		/// <summary>
		/// Returns link to required configuration window. 
		/// </summary>
		ArrayList Properties { get; }

		/// <summary>
		/// Accepts configuration from configuration window. Callback is calling from UCExternalComponent
		/// when configuration window loses focus.  
		/// </summary>
		/// <param name="properties">Configuration from window</param>
		void Callback(ArrayList properties);
	}

	/// <summary>
	/// Delegate behind AccountLinkingOut. It carries only a string, while SymbolLinkingOut sends a
	/// full InstrumentDescription, so account and symbol linking are not symmetric.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public delegate void LinkableValueHandler(string s);
	
	/// <summary>
	/// Members take the values 0 to 3 by position. Enviroment is zero, so an unset field means the
	/// left menu item.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum MainMenuItem
	{
		/// <summary>
		/// левый пункт главного меню 
		/// </summary>
		Enviroment,
		/// <summary>
		/// средний пункт главного меню 
		/// </summary>
		Terminal,
		/// <summary>
		/// правый пункт главного меню 
		/// </summary>
		Account,
		/// <summary>
		/// инструменты 
		/// </summary>
		Tools,
	}

	/// <summary>
	/// None is zero and therefore the value of an unset field.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum MainMenuPicture
	{
		None,
		Withdrawal,
		Spread,
		Statement
	}

	/// <summary>
	/// StartPositionn is zero and therefore the value of an unset field. Inserting a member shifts
	/// the value of every member after it.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum MainMenuPosition
	{
		/// <summary>
		/// положения в начале меню 
		/// </summary>
		StartPositionn,
		/// <summary>
		/// положения в конце (перед статус-бар) 
		/// </summary>
		EndPosition,
		/// <summary>
		/// после пункта меню 'перевод средств' 
		/// </summary>
		AfterTransfer,
		/// <summary>
		/// перед пунктом меню 'перевод средств' 
		/// </summary>
		BeforeTransfer,
		/// <summary>
		/// после 'новости' + зелёная вертикальная линия 
		/// </summary>
		News,
	}

	/// <summary>
	/// Attached is zero and therefore the value of an unset field.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AttachedState
	{
		Attached,
		Detached
	}

	/// <summary>
	/// DockRight is zero, not Document. An unset DockState therefore means DockRight, even though
	/// the property is described for the Document case.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum DockState
	{
		DockRight,
		Document,
		DockLeft,
		DockBottom
	}

}
