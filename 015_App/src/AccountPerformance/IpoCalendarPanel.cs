/*
 * Wraps an IPO calendar control in a panel, with the IPO events and instruments taken from the
 * connection's data cache. The panel forwards lifecycle calls (populate, refresh, totals, theme,
 * language, properties, XML settings) to the control. The control's requests for find, column
 * manager, instrument window or chart are turned into the base panel's actions. The table a
 * request comes from is stored in selectedDataTable so the base panel's column manager acts on it,
 * and the field is cleared once properties have been applied.
 */
namespace AccountPerformance
{
    using TradePanel = App.Panels.ApplicationPanelBase;
  using System;
  using System.Collections;
  using System.Windows.Forms;
  using System.Xml;
  using LorbeVik.Cache.Instruments;

  [ControlAlias("IPOCalendarPanel")]
  public class IpoCalendarPanel : TradePanel
  {
    public IpoCalendarPanel(TerminalCore.ApplicationContext app, TerminalCore.SessionSettings sessionSettings) : base(app)
    {
      InitializeComponent();
      _IPOinfoControl = new IpoCalendar.IpoCalendarControl(this, sessionSettings, app.Connection.DCache.GetIpoEvents(), app.Connection.DCache.GetIpoInstruments())
      {
        Dock = DockStyle.Fill
      };
      _IPOinfoControl.FindRequested += _onFindRequested;
      _IPOinfoControl.ColumnManagerRequested += _onColumnManagerRequested;
      _IPOinfoControl.OpenInstrumentRequested += (instrumentDescription) =>
      {
        // A default InstrumentDescription means nothing is chosen, so no window opens.
        if (instrumentDescription != default(InstrumentDescription))
        {
          InstrumentWindowLauncher.Open(instrumentDescription, this);
        }
      };
      _IPOinfoControl.OpenChartRequested += (instrumentDescription) =>
      {
        if (instrumentDescription != default(InstrumentDescription))
        {
          var chartPanel = PanelManager.Instance.CreateChartPanel(true, true);
          // The created chart panel is checked for null before the instrument is linked into it.
          if (chartPanel != null)
          {
            chartPanel.SymbolLinking_In(instrumentDescription, null);
          }
        }
      };
      Controls.Add(_IPOinfoControl);
      ThemeChanged();
      Localize();
    }

    public override string PanelHeader
    {
      get
      {
        return AppPaths.Translator.GetString("panel.IPOCalendar");
      }
    }


    public override string ToString()
    {
      return "NAME_IPO_CALENDAR_PANEL";
        }
    
    public override void populate()
    {
      base.populate();
      _IPOinfoControl.FillData();
    }
    public override void UpdateItemsAsync()
    {
      base.UpdateItemsAsync();
      _IPOinfoControl.RefreshAsync();
    }
    public override void RecalculateTotal()
    {
      base.RecalculateTotal();
      _IPOinfoControl.Recalculate();
        }

    public override void UpdateTotal()
    {
      base.UpdateTotal();
      _IPOinfoControl.UpdateData();
        }
    
    public override void ApplyPropertiesCompleted()
    {
      base.ApplyPropertiesCompleted();
      // The chosen table applies only to one column-manager session, so it is dropped once
      // properties have been applied.
      selectedDataTable = null;
      }
    
    public override void ThemeChanged()
    {
        base.ThemeChanged();
      _IPOinfoControl?.ThemeChanged();
    }
    public override void Localize()
    {
      base.Localize();
      _IPOinfoControl?.Localize();
    }
    public override ArrayList Properties
    {
      get
      {
        ArrayList arrayList = base.Properties;
        arrayList.AddRange(_IPOinfoControl.Properties);
        return arrayList;
      }

      set
      {
        base.Properties = value;
      }
    }
    
    public override void callBack(ArrayList properties)    
    {
      base.callBack(properties);

      _IPOinfoControl.callBack(properties);
    }
    public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)    
    {
      XmlElement xmlElement = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
      xmlElement.AppendChild(_IPOinfoControl.SaveSettings(isCommon, allowHidden, isTemplate));
      return xmlElement;
      }

    public override void SetXmlSettings(XmlElement element)    
    {
      base.SetXmlSettings(element);
      _IPOinfoControl.SetSettings(element);
    }
    public override void clickColumnManager(object sender, EventArgs e)    
    {
      if (sender is GridCellEditors.QuickTable)
      {
        // Only a QuickTable sender replaces the stored table. Calls from _onColumnManagerRequested
        // pass this panel as sender and keep the table stored there.
        selectedDataTable = sender as GridCellEditors.QuickTable;
      }
     
      base.clickColumnManager(sender, e);
    }
    private void _onColumnManagerRequested(GridCellEditors.QuickTable table)
    {
      selectedDataTable = table;

      this.clickColumnManager(this, EventArgs.Empty);
    }
    
    private void _onFindRequested(GridCellEditors.QuickTable table)    
    {
      // The search control is built once and its SearchRequested handler attached once. Later
      // requests only point it at the new table, so the handler is not added twice.
      if (selectedSearchControl == null)
      {
        InitializeSearchControl(table, null);
        this.selectedSearchControl.SearchRequested += (sender, e) => { selectedSearchControl.Search(); };
      }
      else
      {
        this.SetUpSearchControl(table, null, false);
      }
      this.clickFind(this, EventArgs.Empty);
    }

    

    
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
      }
    
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(800, 450);
      this.Text = "IPOCalendarPanel";
      this.Name = "IPOCalendarPanel";
    }

    private System.ComponentModel.IContainer components;
    private IpoCalendar.IpoCalendarControl _IPOinfoControl;
  }
}
