using System;
using System.Runtime.CompilerServices;

namespace OrderEntry2
{
	public partial class AccountDetailsWidget
	{
		/// <summary>
		/// The drag preview: the WPF drag window where WPF loads, else its WinForms stand-in. The WPF window is made in
		/// a method of its own (not inlined), so a runtime without WPF fails only that call and the widget itself loads.
		/// </summary>
		private static IAccountDetailsDragPreview CreateDragPreview()
		{
			try
			{
				return CreateWpfDragPreview();
			}
			catch (Exception)
			{
				return new AccountDetailsDragPreviewForm();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IAccountDetailsDragPreview CreateWpfDragPreview()
		{
			return new AccountDetailsDragWindow();
		}
	}
}
