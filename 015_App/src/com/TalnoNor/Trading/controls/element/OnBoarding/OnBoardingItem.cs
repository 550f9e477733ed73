using System.Collections.Generic;

namespace com.TalnoNor.Trading.controls.element.OnBoarding
{
	/// <summary>
	/// A slide of the tour as the tour window shows it: the program's slide (App.Onboarding.Slide: the theme
	/// picture's name and its texts).
	/// </summary>
	public class OnBoardingItem
	{
		private readonly App.Onboarding.Slide slide;

		public OnBoardingItem(App.Onboarding.Slide slide)
		{
			this.slide = slide;
		}

		/// <summary>The theme picture of the slide (the last slide's is a ".gif" animation).</summary>
		public string Path() { return slide.ImageFileName; }

		public List<OnBoardingTextItem> TextItems()
		{
			List<OnBoardingTextItem> items = new List<OnBoardingTextItem>();
			if (slide.Elements != null)
			{
				foreach (App.Onboarding.SlideElement element in slide.Elements)
				{
					items.Add(new OnBoardingTextItem(element));
				}
			}
			return items;
		}
	}
}
