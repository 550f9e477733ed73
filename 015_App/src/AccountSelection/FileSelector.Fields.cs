using System;
using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace AccountSelection
{
	/// <summary>
	/// The fields of FileSelector: the handler field behind its value-changed event, its id, what it selects (a
	/// file to open, a file to save, a folder) with the dialog's filter and default file name, and the controls
	/// its InitializeComponent creates.
	/// </summary>
	partial class FileSelector
	{
		private EventHandler ValueChanged;
		private string guid;
		private IContainer components;
		private FileFolderSelectorType selectorType;
		private string fileFilter;
		private string defaultFileName;
		private AdvancedCheckBox filePathCheckBox;
		private AdvancedTextBox fileNameTextBox;
		private AdvancedButton openDialogButton;
	}
}
