using System.Collections.Generic;

namespace com.TalnoNor.Trading.controls.element.OnBoarding
{
	/// <summary>
	/// The slides of the tour: the program's slide list (App.Onboarding.OnboardingSlides), built afresh for the
	/// current language (the Portuguese pictures for "pt").
	/// </summary>
	internal static class OnBoardingLoader
	{
		public static List<OnBoardingItem> LoadNextJson()
		{
			App.Onboarding.OnboardingSlides.BuildSlides();
			List<OnBoardingItem> items = new List<OnBoardingItem>();
			foreach (App.Onboarding.Slide slide in App.Onboarding.OnboardingSlides.Slides)
			{
				items.Add(new OnBoardingItem(slide));
			}
			return items;
		}
	}
}
