/*
 * Defines a single-point marker tool that draws a chosen symbol bitmap. The symbol index is held
 * in _Bitmapidx and the bitmap in _Bitmap, and the MarkIcon setter keeps them in step by loading
 * the image whenever the index changes. The property sheet offers only the index plus a filtered
 * subset of the base rows. callBack feeds whichever index row it finds back through MarkIcon.
 */
using System;
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;
using IconFactory = Resources.IconFactory;

namespace ChartTools2
{
    public partial class SymbolTool : DrawingTool
    {

        public SymbolTool()
        {
            // Starting at -1 makes InitBlock's MarkIcon = 0 differ from the stored index, so the
            // first bitmap is actually loaded. If the field stayed at 0, the setter would return
            // early and _Bitmap would stay null.
            _Bitmapidx = -1;
            chartToolType = DataCacheToolToolType.Symbol;
            AllocatePoints(1);
            InitBlock();
        }

        public override void InitBlock()
        {
            base.InitBlock();
            LineWidth = 4;
            MarkIcon = 0;
        }

        public System.Drawing.Bitmap MarkImage
        {
            get
            {
                return _Bitmap;
            }
        }
        public override int MaxPointsCount
        {
            get
            {
                return 1;
            }
        }
        public override int MinPointsCount
        {
            get
            {
                return 1;
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                ArrayList result = new ArrayList();
                // Only the icon index is added as a new row; the bitmap itself is rebuilt from the
                // index when callBack sets MarkIcon.
                result.Add(new PropertyItem("property.MarkIcon", this._Bitmapidx, 6, "property.appearance"));

                foreach (PropertyItem objectProperty in properties)
                {
                    if (objectProperty.Group == "property.Points" || objectProperty.Group == "property.hidden" || objectProperty.GroupName == "Stick to period"
                        || objectProperty.GroupName == "IsBackground"
                        || objectProperty.GroupName == "property.IsSyncActive" || objectProperty.Group == "property.Visibility")
                        result.Add(objectProperty);
                }
                return result;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem property = PropertyItem.Find(properties, "property.MarkIcon");
            if (property != null)
                MarkIcon = Convert.ToInt32(property.Value);

            // The "Symbol" row is read after "property.MarkIcon", so when both are present its
            // index wins.
            property = PropertyItem.Find(properties, "Symbol");
            if (property != null)
            {
                MarkIcon = Convert.ToInt32(property.Value);
            }

        }

        public int MarkIcon
        {
            set
            {
                // Setting the same index again does no reload, so the current bitmap object is
                // kept.
                if (_Bitmapidx == value) return;
                _Bitmapidx = value;
                _Bitmap = Controls.SymbolComboHelper.LoadSymbolBitmap(Controls.SymbolComboHelper.GetSymbolImageName(_Bitmapidx));
            }
            get
            {
                return _Bitmapidx;
            }
        }

        #region Fields

        protected internal System.Drawing.Bitmap _Bitmap;
        protected internal int _Bitmapidx;

        #endregion
    }

}
