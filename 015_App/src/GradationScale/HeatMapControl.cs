using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Controls2;
using Resources;
using Core;
using Filters;
using Maps;
using Ui;
using Coloring;
using ScreenSettings;

namespace GradationScale
{
    // The heatmap's settings: the holder the panel makes (its ViewSettings are the map's colours and labels).
    using HeatMapSettings = Heatmap2.HeatmapSettingsHolder;
    [ScreenName("HeatMapControl")]
    internal partial class HeatMapControl : Control, ILocalizable, IThemeable, CellBase
    {
        public event Action<List<Heatmap.HeatmapGroup>> AreaClicked;
        public event Action<Heatmap2.StockTile> SymbolClicked;
        /// <see cref="CellBase.Guid"/>
        public string Guid => _guid;

        public HeatMapControl(HeatMapSettings settings)
        {
            _guid = GuidFactory.NewGuid();
            Name = typeof(HeatMapControl).Name;
            Dock = DockStyle.Fill;

            _settings = settings;
            _colorScale = new ColorScale();
            _bottomControl = new HeatmapBottomControl(_colorScale, settings.ViewSettings);
            _bottomControl.SizeChanged += OnBottomSizeChanged;
            
            _areaControl = new HeatmapAreaControl(new Heatmap3.HeatmapController(new ColorIntervals.ColorIntervalCollection(), settings.ViewSettings), settings);
            _areaControl.Click += OnAreaClick;
            _areaControl.MouseMove += OnAreaMouseMove;
            _areaControl.MouseLeave += OnAreaMouseLeave;

            // Queued to run after construction; no item is selected yet at this point, so the
            // scale gets null data.
            // Posted through the program's UI-thread control (the main form), as the other panels post.
            Bindings2.ComboBoxHelper.UiThreadControl?.BeginInvoke(new Action(() => _bottomControl.UpdateHeatmapData(GetSelectedData())));
            Controls.Add(_areaControl);
            Controls.Add(_bottomControl);
            
        }

        /// <see cref="Control.OnResize"/>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            
            // Both children always span the full width; the bottom control keeps its own height
            // and the area control takes the rest.
            _areaControl.Width = _bottomControl.Width = Width;
            LayoutChildren();
        }

        private void LayoutChildren()
        {
            // Also runs when the bottom control changes size, so the area shrinks or grows to
            // match it.
            _areaControl.Height = _bottomControl.Top = Height - _bottomControl.Height;
        }

        private void OnBottomSizeChanged(object sender, EventArgs e)
        {
            // Laid out once the strip's resize is done (the strip changes its height inside it): under Mono a move made
            // from inside it would be undone by that resize, and the strip would keep the place it had before.
            Bindings2.ComboBoxHelper.UiThreadControl?.BeginInvoke(new Action(LayoutChildren));
        }

        private void OnAreaMouseLeave(object sender, EventArgs e)
        {
            // MouseLeave also fires when the pointer moves from the area onto one of its child
            // controls; if the pointer is still inside the area's screen bounds, the hovered item
            // is kept.
            if (RectangleToScreen(_areaControl.ClientRectangle).Contains(MousePosition))
            {
                return;
            }
            
            SelectItem(null);
        }

        private void OnAreaMouseMove(object sender, MouseEventArgs e)
        {
            _mouseLocation = e.Location;
            var item = _areaControl.HitTest(e.Location);
            
            SelectItem(item as Heatmap2.StockTile);
        }

        private void OnAreaClick(object sender, EventArgs e)
        {
            if (e is MouseEventArgs args)
            {
                // A click on a symbol raises SymbolClicked and then still goes on to report the
                // areas whose header is under the same point.
                if (_areaControl.HitTest(args.Location) is Heatmap2.StockTile clickedSymbolMapItem)
                {
                    SymbolClicked?.Invoke(clickedSymbolMapItem);
                }

                // A header at the point gives its sector and, for an industry's header, that industry;
                // the second is null on a sector's header, both are null off the headers.
                var (firstAreaClicked, secondAreaClicked) = _areaControl.MapContainer.HitTest(args.Location);
                
                if (firstAreaClicked == null)
                {
                    return;
                }
                
                List<Heatmap.HeatmapGroup> containret = new List<Heatmap.HeatmapGroup>();

                // At a sector's industries (the sector already shown) the outer area is left out, so
                // the list can be empty when no sub-area was hit and AreaClicked is still raised with it.
                if (_areaControl.FilterMode != Layout2.LayoutModeC.Industries)
                {
                    containret.Add(firstAreaClicked);
                }

                if (secondAreaClicked != null)
                {
                    containret.Add(secondAreaClicked);
                }

                AreaClicked?.Invoke(containret);
            }
        }

        public Heatmap2.StockTile GetSelectedItem()
        {
            return _selectedItem;
        }

        public void SetFilter(Heatmap.HeatmapGroup filterContainer)
        {
            _areaControl.ApplyFilter(filterContainer);
            UpdateData();
        }

        public void RefreshColors()
        {
            var minColor = _settings.ViewSettings.MinColor;
            var midColor = _settings.ViewSettings.MidColor;
            var maxColor = _settings.ViewSettings.MaxColor;
            
            // The scale colors must be set before the area and scale redraw, or they would paint
            // with the old colors.
            _colorScale.SetColors(minColor, midColor, maxColor);
            
            _areaControl.ApplyAllSettings();
            _bottomControl.RefreshScale();
        }

        public void SetInfoState(EmptyStateKind infoState)
        {
            _areaControl.SetInfoState(infoState);
        }

        public void ClearHighlights()
        {
            _areaControl.ResetData();
        }

        public void UpdateIfNeeded()
        {
            // Dimensions and scale data are refreshed only when a reload actually happened.
            if (_areaControl.TryReload())
            {
                UpdateData();
            }
        }

        private void UpdateData()
        {
            _areaControl.GetDimensions();
            // A reload makes the map's tiles anew: the strip shows the tile now under the mouse (where it last moved on the map).
            if (_selectedItem != null)
                _selectedItem = _areaControl.HitTest(_mouseLocation) as Heatmap2.StockTile;
            _bottomControl.SetHeatmapData(GetSelectedData());
        }

        /// <summary>The hovered tile's stock as the info strip shows it (null without one).</summary>
        private HeatmapData GetSelectedData()
        {
            return _selectedItem == null ? null : new HeatmapData(_selectedItem.HeatmapData);
        }
        
        private void SelectItem(Heatmap2.StockTile symbolMapItem)
        {
            // Mouse moves over the same tile would otherwise push the same data to the scale again
            // on every move.
            if (symbolMapItem == _selectedItem)
            {
                return;
            }
            
            _selectedItem = symbolMapItem;
            
            _bottomControl.SetHeatmapData(GetSelectedData());
        }

        public void Localize()
        {
            _areaControl.Localize();
            _bottomControl.Localize();
        }

        public void ThemeChanged()
        {
            _areaControl.ThemeChanged();
            _bottomControl.ThemeChanged();
        }
    }
}
