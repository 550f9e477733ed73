using OnBoardingModel;

namespace com.TalnoNor.Trading.controls.element.OnBoarding
{
	/// <summary>
	/// A text of a tour slide as the tour window places it: the program's slide element
	/// (App.Onboarding.SlideElement: its localization key, underline, design position and size, font size and
	/// alignments) read through the window's accessors.
	/// </summary>
	public class OnBoardingTextItem
	{
		private readonly App.Onboarding.SlideElement element;

		public OnBoardingTextItem(App.Onboarding.SlideElement element)
		{
			this.element = element;
		}

		public string LocalizationKey() { return element.Text; }

		public bool IsUnderlined() { return element.IsUnderlined; }

		/// <summary>The design position and size on the slide picture.</summary>
		public double Left() { return element.X; }

		public double Top() { return element.Y; }

		public double Width() { return element.Width; }

		public double FontHeight() { return element.Height; }

		public double FontSize() { return element.FontSize; }

		/// <summary>How the text box is placed on the slide, and how its lines are aligned.</summary>
		public OnBoardingAlignment Alignment() { return element.ItemHorizontalAlignment; }

		public OnBoardingAlignment TextAlignment() { return element.TextAlignment; }
	}
}
