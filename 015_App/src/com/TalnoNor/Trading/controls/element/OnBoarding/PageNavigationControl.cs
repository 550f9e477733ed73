using System.Windows;
using System.Windows.Controls;

namespace com.TalnoNor.Trading.controls.element.OnBoarding
{
    /// <summary>
    /// The tour's page navigation at the top left of its window (OnBoardingWindow.xaml's PagingControl): a Back
    /// button, the page shown ("2 / 5") and a Next button. The window handles the buttons' clicks and tells the
    /// control which page is shown; Back is offered from the second page on.
    /// </summary>
    public class PageNavigationControl : UserControl
    {
        private readonly TextBlock pageText;

        public PageNavigationControl()
        {
            BackButton = new Button { Margin = new Thickness(0, 0, 5, 0), Padding = new Thickness(8, 2, 8, 2) };
            NextButton = new Button { Margin = new Thickness(5, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
            pageText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(BackButton);
            panel.Children.Add(pageText);
            panel.Children.Add(NextButton);
            Content = panel;
            Localize();
        }

        public Button BackButton { get; private set; }

        public Button NextButton { get; private set; }

        /// <summary>The Back button's text.</summary>
        public string BackText
        {
            get { return BackButton.Content as string; }
            set { BackButton.Content = value; }
        }

        /// <summary>The Next button's text.</summary>
        public string NextText
        {
            get { return NextButton.Content as string; }
            set { NextButton.Content = value; }
        }

        /// <summary>The size of the buttons' and the page number's text.</summary>
        public double ControlsFontSize
        {
            get { return FontSize; }
            set
            {
                if (value > 0)
                {
                    FontSize = value;
                }
            }
        }

        /// <summary>Shows page current (0 = the first) of count.</summary>
        public void SetPageNumber(int current, int count)
        {
            pageText.Text = count > 0 ? (current + 1) + " / " + count : string.Empty;
            BackButton.IsEnabled = current > 0;
        }

        public void Localize()
        {
            BackText = Charting.Localization2.Translate("ContextPageNavigationControl.Back");
            NextText = Charting.Localization2.Translate("ContextPageNavigationControl.Next");
        }
    }
}
