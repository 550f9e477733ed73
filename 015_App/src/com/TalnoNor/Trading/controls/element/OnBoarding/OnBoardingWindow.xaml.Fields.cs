using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Core2;
using OnBoardingModel;
using Resources;
using Screens;

namespace com.TalnoNor.Trading.controls.element.OnBoarding
{
    partial class OnBoardingWindow
    {
        private Brush _onBoardingBackDefaultBrush;
        private string _startButtonText;
        private FontFamily _textFontFamily;
        private List<OnBoardingItem> _items;
        private Brush _onBoardingButtonTextDefaultBrush;
        private Brush _onBoardingStartButtonHovertBrush;
        private Brush _onBoardingCloseButtonBackHoverBrush;
        private Brush _onBoardingButtonBackHoverBrush;
        private double _controlsFontSize;
        private double _startButtonfontSize;
        // ShowWindow (static) keeps the one open tour here.
        private static OnBoardingWindow _window;
        private GifAnimateControl _gifAnimateControl;
        // The page of the tour shown now (0 = the first).
        private int _current;
        // Set once the tour has been shown; saved with the settings (Properties) so it shows once.
        public static bool IsShown;
        // The name IsShown is saved under in the settings (the main window's settings read it back by it).
        private const string OnBoardingIsShownProperty = "OnBoardingIsShown";
        // The elements OnBoardingWindow.xaml names (x:Name).
        private Canvas PictureCanvas;
        private Button CloseButton;
        private Button StartButton;
    }
}
