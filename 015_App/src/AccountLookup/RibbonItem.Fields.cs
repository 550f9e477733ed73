using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading;

namespace AccountLookup
{
    partial class RibbonItem
    {
        private bool isVisible;
        private string menuCheckedDefaultImageKey;
        private string defaultImageKey;
        private string iconHoverKey;
        private Image menuCheckedDefaultImage;
        private string activeImageKey;
        private Image menuHoverImage;
        private string menuDefaultImageKey;
        private string menuHoverImageKey;
        private bool isEnabled;
        private Image icon;
        private Image hoverImage;
        private string iconKey;
        private string menuCheckedHoverImageKey;
        private Image defaultImage;
        private Image activeImage;
        private Image menuCheckedHoverImage;
        private string hoverImageKey;
        private Image menuDefaultImage;
        private Image iconHover;
        private List<RibbonItem> Items2;
    }
}
