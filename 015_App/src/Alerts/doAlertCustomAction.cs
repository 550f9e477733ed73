/*
 * Implements the actions an alert can run: showing a message, playing a sound, coloring or hiding
 * a table row, and placing an order. Each class returns a fixed action code. It writes that code
 * and its own parameters as attributes onto the XML element it gets from the base class, and its
 * setter reads them back. Properties adds editable entries to the base list, and callBack reads
 * the edited values back under the same keys. Run applies the action to the object passed in, and
 * AntiRun undoes it for the two row actions. PlaceOrderAction also listens for quotes on its
 * order's instrument, so it must be disposed to drop that subscription and its cache handler.
 */
using LorbeVik.Cache;

namespace Alerts
{
  using System;
  using System.Xml;
  using System.Drawing;
  using System.Windows.Forms;
  using AccountsPanel;
  using com.TalnoNor.Trading.cache;
  using com.TalnoNor.Trading.util;
  using com.TalnoNor.Trading.message;
  using System.Collections;

  public partial class MessageAlertAction : AlertAction2
  {
    /// <summary>
    /// Starts with empty text, and the display name is looked up for code 1, the same code
    /// GetActionCode returns.
    /// </summary>
    public MessageAlertAction(Calendar.Alert alert) : base(alert)
    {
      cgu = "";
      cgv = "";
      cgh = AlertAction2.GetActionName(1);
    }
    /// <summary>
    /// The property grid shows this as Text under Parameters; it reads and writes cgv, the same
    /// field that XmlSettings and the "AdditionalProperty.message" entry use.
    /// </summary>
    [System.ComponentModel.Category("Parameters")]
    [System.ComponentModel.DisplayName("Text")]
    public string MessageText
    {
      get{return cgv;}
      set{cgv = value;}
    }
    /// <summary>
    /// XmlSettings writes this code as ActionCode. The classes here use codes 1, 2, 4, 5 and 6.
    /// </summary>
    public override int GetActionCode()
    {
      return 1;
    }
    /// <summary>
    /// Picks the form to show the message on from a flag in Utils. Any exception is handed to Utils
    /// instead of reaching the caller.
    /// </summary>
    public override void Run(object obj)
    {
      try
      {
        if (Utils.__na1114268e938e041d10061c0)
        {
          ShowMessage(RssManagement.AppState.lnt, obj);
        }
        else
        {
          ShowMessage(NetTrader.MainForm.Instance, obj);
        }
      }
      catch (System.Exception err)
      {
        Utils.__n78510eb8c502b5d74fec6973(err);
      }
    }
    /// <summary>
    /// Can be reached off the UI thread, so it first moves itself onto the form's thread before
    /// touching the window.
    /// </summary>
    public void ShowMessage(NetTrader.MainFormBase form, object obj)
    {
      // BeginInvoke queues Run with the same argument and does not wait. On the UI thread
      // InvokeRequired is false, so the second pass goes on to the code below.
      if (form.InvokeRequired)
      {
        form.BeginInvoke(new Calendar.ActionRunDelegate(this.Run), obj);
        return;
      }
      // cgy runs when a workspace object exists and its maw does not hold focus, or when the Utils
      // flag is set. It runs only for a created form, because reading Handle on an uncreated form
      // would create its window.
      if ((RssManagement.WorkspaceRegistry.Current2.aoyf != null && !(RssManagement.WorkspaceRegistry.Current2.aoyf.maw.ContainsFocus)) || Utils.__na1114268e938e041d10061c0)
      {
        if (form.Created)
        {
          cgy(form.Handle, false);
        }
      }
      // In the tray, the text goes to a tooltip on the main form instance rather than the passed
      // form, and the steps below are skipped.
      if (form.InTray)
      {
        NetTrader.MainForm.Instance.ShowTooltip(
          new NetTrader.TooltipItem(__n5b13ddb61f8f255864671163.__nd6311e24982c6bad1bfc2fc5,
          cgv,
          Localization.__n6d0de58b7232babc1d04bed9.Warning,
          null
          )
          );
        return;
      }
      // Failures while restoring the window are ignored, so the message below still goes out.
      try
      {
        // A minimized form comes back maximized, not at its normal size.
        if (form.WindowState == FormWindowState.Minimized)
        {
          form.WindowState = FormWindowState.Maximized;
        }
      }
      catch
      {
      }
      // The text is passed as a single key/value pair under "AdditionalProperty.Message". The
      // first argument falls back to an empty string when __n5b13ddb61f8f255864671163 is null.
      NetTrader.alz.uqw(__n5b13ddb61f8f255864671163 != null ? __n5b13ddb61f8f255864671163.__nd6311e24982c6bad1bfc2fc5 : "", Utils.__n9974e059938eb57de1800c8c(), new string[][] 
      {
        new string[] { "AdditionalProperty.Message", 
          cgv 
        } 
      }, AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02(), 
       AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache,
       null,
       false
       );
    }
    /// <summary>
    /// A message cannot be taken back, so there is nothing to undo.
    /// </summary>
    public override void AntiRun(object obj) {}
    /// <summary>
    /// The constructor sets the defaults for newAlert; only __n4c361607c7537b20e0b5fa44 and the
    /// text are copied over.
    /// </summary>
    public override object Clone(Calendar.Alert newAlert)
    {
      return new MessageAlertAction(newAlert) 
      {
        __n4c361607c7537b20e0b5fa44=__n4c361607c7537b20e0b5fa44,
        cgv = cgv
      };
    }
    [System.ComponentModel.Browsable(false)]
    public override XmlElement XmlSettings
    {
      get
      {
        // Starting from the base element keeps its attributes; this class only adds ActionCode and
        // Text.
        XmlElement el = base.XmlSettings;
        el.SetAttribute("ActionCode", GetActionCode().ToString());
        el.SetAttribute("Text", cgv);
        return el;
      }
      set
      {
        base.XmlSettings = value;
        // The Text attribute is required; if it is missing, Attributes["Text"] is null and reading
        // Value throws NullReferenceException.
        cgv = value.Attributes["Text"].Value;
      }
    }
    public override System.Collections.ArrayList Properties
    {
      get
      {
        System.Collections.ArrayList list = base.Properties;
        // callBack looks for this same key, so the two strings must change together.
        DynProperty item = new DynProperty
          ("AdditionalProperty.message", cgv, 20, 
          "property.appearance");
        list.Add(item);
        return list;
      }
    }
    public override void callBack(ArrayList v)
    {
      base.callBack(v);
      DynProperty property = DynProperty.FindProperty(
        v,
        "AdditionalProperty.message"
        );
      // If the edited list has no such entry, the current text is kept.
      if (property != null)
        MessageText = property.Value.ToString();
    }
  }
  public partial class PlaySoundAction : AlertAction2
  {
    /// <summary>
    /// Uses alert.wav from the Sounds folder under the startup path if that file exists; otherwise
    /// the path stays empty.
    /// </summary>
    public PlaySoundAction(Calendar.Alert alert) : base(alert)
    {
      cha = "";
      cgh = AlertAction2.GetActionName(2);
      if (System.IO.File.Exists(Application.StartupPath + @"\Sounds\alert.wav"))
      {
        cha = Application.StartupPath + @"\Sounds\alert.wav";
      }
    }
    public string SoundPath
    {
      get { return cha; }
      set { cha = value; }
    }
    public override int GetActionCode()
    {
      return 2;
    }
    /// <summary>
    /// obj is ignored, so the same sound plays whatever the alert passes in.
    /// </summary>
    public override void Run(object obj)
    {
      WorkspaceSettings.ko.fvp(cha, false);
    }
    public override void AntiRun(object obj) {}
    public override object Clone(Calendar.Alert newAlert)
    {
      // Copies the path so the clone plays the same file.
      return new PlaySoundAction(newAlert) { __n4c361607c7537b20e0b5fa44 = __n4c361607c7537b20e0b5fa44, cha = cha };
    }
    [System.ComponentModel.Browsable(false)]
    public override XmlElement XmlSettings
    {
      get
      {
        XmlElement el = base.XmlSettings;
        el.SetAttribute("ActionCode", GetActionCode().ToString());
        el.SetAttribute("SoundPath", cha);
        return el;
      }
      set
      {
        base.XmlSettings = value;
        // SoundPath is required; a missing attribute throws when Value is read.
        cha = value.Attributes["SoundPath"].Value;
      }
    }
    public override System.Collections.ArrayList Properties
    {
      get
      {
        System.Collections.ArrayList list = base.Properties;
        // FileTypesClassifier.SoundPath goes to the editor as an extra argument. callBack reads
        // the value back under the key "path".
        DynProperty item = new DynProperty("path", cha, 17, "property.appearance", new object[] { FileTypesClassifier.SoundPath });
        item.PropertyComment = Localization.Localizer.__n8d65d341c7c2363f50df522e("property.PathToFile");
        list.Add(item);
        return list;
      }
    }
    public override void callBack(ArrayList v)
    {
      base.callBack(v);
      DynProperty property = DynProperty.FindProperty(v, "path");
      if (property != null)
        SoundPath = property.Value.ToString();
    }
  }
  public partial class ColorizeRowAction : AlertAction2
  {
    /// <summary>
    /// Defaults are a yellow background, black text, no column indexes, and chh set to true,
    /// meaning every column.
    /// </summary>
    public ColorizeRowAction(Calendar.Alert alert) : base(alert)
    {
      chd = System.Drawing.Color.Yellow;
      che = Color.Black;
      chf = new System.Collections.Generic.List<int>();
      cgh = Localization.Localizer.__n8d65d341c7c2363f50df522e("screen.tableAlerts.action.coloring");
      chh = true;
    }
    public System.Drawing.Color BackColor
    {
      get { return chd; }
      set { chd = value; }
    }
    public Color ForeColor
    {
      get { return che; }
      set { che = value; }
    }
    [System.ComponentModel.Browsable(false)]
    public System.Collections.Generic.List<int> ColumnIndexes
    {
      get { return chf; }
      set { chf = value; }
    }
    public override int GetActionCode()
    {
      return 4;
    }
    /// <summary>
    /// Handles two row layouts. When gpf is present, colors go on gpf as a whole or on single tfs
    /// entries. Otherwise they are stored per index in gpb (background) and gpc (text).
    /// </summary>
    public override void Run(object obj)
    {
      ItemBase row = obj as ItemBase;
      if (row == null)
      {
        return;
      }
      if (row.gpf != null)
      {
        // The whole row is colored when chh is set or the index count equals the column count; for
        // example, 5 tfs entries and chf {0,1,2,3,4} take this path.
        if (chh || chf.Count == row.gpf.tfs.Count)
        {
          row.gpf.apvv = chd;
          row.gpf.apvw = che;
          return;
        }
        for (int i = 0; i < chf.Count; i++)
        {
          int ind = chf[i];
          // Indexes at or past the column count are skipped; with 3 entries, index 4 changes
          // nothing.
          if (ind < row.gpf.tfs.Count)
          {
            row.gpf.tfs[ind].apuy = chd;
            row.gpf.tfs[ind].apux = che;
          }
        }
        return;
      }
      // Rows without gpf store the colors per index, for indexes below gpb's Count only.
      for (int i = 0; i < chf.Count; i++)
      {
        var ind = chf[i];
        if (ind < row.gpb.Count)
        {
          row.gpb[ind] = chd;
          row.gpc[ind] = che;
        }
      }
      return;
    }
    /// <summary>
    /// Uses the same test as Run, so chh and chf must not change between Run and AntiRun. If they
    /// do, a different set of columns gets reset.
    /// </summary>
    public override void AntiRun(object obj)
    {
      ItemBase row = obj as ItemBase;
      if (row == null)
      {
        return;
      }
      if (row.gpf != null)
      {
        if (chh || chf.Count == row.gpf.tfs.Count)
        {
          // null resets the whole row, while passing chf resets only the chosen columns.
          row.ResetColors(null);
          return;
        }
        row.ResetColors(chf);
        return;
      }
      // Rows without gpf lose the gpb and gpc entries for each chosen index.
      for (int i = 0; i < chf.Count; i++)
      {
        var ind = chf[i];
        if (ind < row.gpb.Count)
        {
          row.gpb.Remove(ind);
          row.gpc.Remove(ind);
        }
      }
    }
    public override object Clone(Calendar.Alert newAlert)
    {
      // The index list is copied, so editing one action's columns leaves the clone's columns
      // alone.
      return new ColorizeRowAction(newAlert) 
      { __n4c361607c7537b20e0b5fa44=__n4c361607c7537b20e0b5fa44,
        chh = chh,
        chd = chd, 
        che = che, 
        chf = new System.Collections.Generic.List<int>(chf) 
      };
    }
    [System.ComponentModel.Browsable(false)]
    public override XmlElement XmlSettings
    {
      get
      {
        XmlElement el = base.XmlSettings;

        // Indexes are written comma-joined (for example, {1,3} becomes "1,3"), colors as ARGB
        // integers, and allColumns as "True" or "False".
        el.SetAttribute("ActionCode", GetActionCode().ToString());
        el.SetAttribute("ColumnIndex", WriteList(chf));
        el.SetAttribute("BackColor", chd.ToArgb().ToString());
        el.SetAttribute("ForeColor", che.ToArgb().ToString());
        el.SetAttribute("allColumns", chh.ToString());
        return el;
      }
      set
      {
        base.XmlSettings = value;
        // ColumnIndex and BackColor are required. ForeColor and allColumns are optional, and when
        // missing they keep their current values, black and true on a new action.
        chf = ReadList(value.Attributes["ColumnIndex"].Value);
        int i = int.Parse(value.Attributes["BackColor"].Value);
        // An ARGB value of 0 is read as Color.Empty, so Color.Empty, whose ToArgb is 0, survives
        // the round trip.
        chd = i == 0 ? Color.Empty : Color.FromArgb(i);
        if (value.Attributes["ForeColor"] != null)
        {
          i = int.Parse(value.Attributes["ForeColor"].Value);
          che = i == 0 ? Color.Empty : Color.FromArgb(i);
        }
        if (value.Attributes["allColumns"] != null)
        {
          // An unparsable value makes TryParse set chh to false.
          bool.TryParse(value.Attributes["allColumns"].Value, out chh);
        }
      }
    }
    public override System.Collections.ArrayList Properties
    {
      get
      {
        System.Collections.ArrayList list = base.Properties;
        // Removes the base class's "property.disableAfetrRun" entry when present, so this action
        // does not offer it.
        DynProperty item = DynProperty.FindProperty(list, "property.disableAfetrRun");
        if (item != null)
          list.Remove(item);
        // PairColor takes the text color first and the background second; callBack reads them back
        // as Color1 and Color2.
        var clrs = new PairColor(che, chd);
        item = new DynProperty("property.Coloring.Colors", clrs, 183, "property.appearance") { SortIndex = 0 };
        list.Add(item);
        System.Collections.Generic.List<Utils.ComboItem> newV = new System.Collections.Generic.List<Utils.ComboItem>();
        // If chh is set, the value starts empty and every offered column is added in the loop
        // below; otherwise it is the stored list.
        string curValue = chh ? string.Empty : WriteList(chf);
        int j;
        // Columns in chg for which the Localizer check returns true are left out. For example,
        // with 4 columns, index 2 excluded and chh set, the value becomes "0,1,3".
        for (j = 0; j < chg.Count; j++)
        {
          if (!Localization.Localizer.__nfd425c7f5da1fc3f95feb648(chg[j]))
          {
            newV.Add(new Utils.ComboItem(chg[j], j));
            if (chh)
            {
              curValue += j.ToString() + ",";
            }
          }
        }
        curValue = curValue.TrimEnd(',');
        // callBack reads the "columnIndex" key. Each combo item carries the column's position j in
        // chg.
        item = new DynProperty("columnIndex", curValue, 21, "property.appearance", newV.ToArray()) { SeparatorGroup = "#1#" + Localization.Localizer.__n8d65d341c7c2363f50df522e("Property.ColumnIndex"), SortIndex = 1, PropertyComment = " " };
        list.Add(item);
        return list;
      }
    }
    public override void callBack(ArrayList v)
    {
      base.callBack(v);
      DynProperty property = DynProperty.FindProperty(v, "property.Coloring.Colors");
      if (property != null && property.Value is PairColor)
      {
        PairColor clrs = (PairColor)property.Value;
        ForeColor = clrs.Color1;
        BackColor = clrs.Color2;
      }
      property = DynProperty.FindProperty(v, "columnIndex");
      if (property != null)
      {
        // chf is emptied in place and stays empty when every column is chosen, because chh then
        // covers them all.
        chf.Clear();
        System.Collections.Generic.List<int> arr = ReadList(property.Value.ToString());
        
        // maxCount counts the offered columns. With 4 columns and one excluded it is 3, so "0,1,3"
        // sets chh to true and leaves chf empty, while "0,3" sets chh to false and chf to {0,3}.
        int maxCount = chg.Count;
        for (int i = 0; i < chg.Count; i++)
        {
          if (Localization.Localizer.__nfd425c7f5da1fc3f95feb648(chg[i]))
          {
            --maxCount;
          }
        }

        chh = (arr.Count == maxCount);
        if (!chh)
          chf = arr;
      }
    }
    /// <summary>
    /// Joins the indexes with commas and drops the trailing comma; an empty list gives an empty
    /// string.
    /// </summary>
    private static string WriteList(System.Collections.Generic.List<int> arr)
    {
      string st = string.Empty;
      for (int i = 0; i < arr.Count; i++)
      {
        st += arr[i].ToString() + ",";
      }
      st = st.TrimEnd(',');
      return st;
    }
    /// <summary>
    /// Drops empty pieces and anything that is not an integer; for example, "1,,x,3" gives {1,3},
    /// and an empty string gives an empty list.
    /// </summary>
    private static System.Collections.Generic.List<int> ReadList(string st)
    {
      System.Collections.Generic.List<int> ret = new System.Collections.Generic.List<int>();
      string[] arr = st.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      int val = 0;
      for (int i = 0; i < arr.Length; i++)
      {
        if (int.TryParse(arr[i], out val))
          ret.Add(val);
      }
      return ret;
    }
  }
  /// <summary>
  /// Run sets goy on the row and AntiRun clears it; objects that are not ItemBase are ignored.
  /// There are no parameters, so the XML holds only the base attributes and ActionCode.
  /// </summary>
  public class HideRowAction : AlertAction2
  {
    public HideRowAction(Calendar.Alert alert) : base(alert)
    {
      cgh = "Hiding";
    }
    public override int GetActionCode()
    {
      return 5;
    }
    public override void Run(object obj)
    {
      ItemBase row = obj as ItemBase;
      if (row == null)
        return;
      row.goy = true;
    }
    public override void AntiRun(object obj)
    {
      ItemBase row = obj as ItemBase;
      if (row == null)
        return;
      row.goy = false;
    }
    public override object Clone(Calendar.Alert newAlert)
    {
      return new HideRowAction(newAlert) { __n4c361607c7537b20e0b5fa44=__n4c361607c7537b20e0b5fa44 };
    }
    [System.ComponentModel.Browsable(false)]
    public override XmlElement XmlSettings
    {
      get
      {
        XmlElement el = base.XmlSettings;
        el.SetAttribute("ActionCode", GetActionCode().ToString());
        return el;
      }
      set
      {
        base.XmlSettings = value;
      }
    }
  }

  public partial class PlaceOrderAction : AlertAction2, IQuoteListener
  {
    /// <summary>
    /// Run reads the keys lBuySell, InstrumentDescription, lOrdType, lTif, dPrice, pAcc,
    /// bstrBoundTo and lVolume; the others are optional. Values must be boxed as exactly the type
    /// they are cast to; for example, lVolume must be a double, not an int.
    /// </summary>
    public Hashtable Parameters
    {
      get {return chq; }
      set { chq = value; }
    }
    /// <summary>
    /// Builds chs from the current user's __n9da5bb750a8199ca7dc13853 and a new OrderConfirmation,
    /// then hands OnCacheUpdated to that user object. Dispose passes the same handler to a second
    /// method.
    /// </summary>
    public PlaceOrderAction(Calendar.Alert alert) : base(alert)
    {
      cgh = Localization.Localizer.__n8d65d341c7c2363f50df522e("screen.tableAlerts.action.placeOrder");
      chs = new Calendar.IOrderProcessor(AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853, new Panels.OrderConfirmation());
      chs.__n3c1e3a2b0a3326620a7734e5(false);
      AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n65b2c3d40cbf4eb2e3a0755a(new EventHandler(OnCacheUpdated));
    }
    public override void Run(object obj)
    {
      SendNotification("Place order " + eb.cic(chq));
      // The first notification is sent before this check, so it goes out even when there are no
      // parameters.
      if (chq == null)
      {
        SendNotification("Theren't order params. Order placing canceled!");
        return;
      }
      try
      {
        // A missing required key reads as null, and the cast throws. The catch below then sends a
        // notification, and no order is placed.
        chs.__n3e7bc302442cde6975ae0199((int)chq["lBuySell"]);
        chs.__n9a25e7519ba30fa74f55b1cd((LorbeVik.Cache.Instruments.InstrumentDescription)chq["InstrumentDescription"]);
        chs.__n255b38726e5fa2bb89580480((int)chq["lOrdType"]);
        chs.__n7ca9e9abc4d984138af259d0((int)chq["lTif"]);
        chs.__n4288d8285d7c1a29d707094f((double)chq["dPrice"]);
        // If there is no stop price, 0 is passed.
        if (chq.ContainsKey("dStopPrice"))
          chs.__n4867c0393f179b73a7881b1e((double)chq["dStopPrice"]);
        else
          chs.__n4867c0393f179b73a7881b1e(0);
        chs.__nb8d3eb137761a68cf88746ac((string)chq["pAcc"]);
        chs.__nd22508902c523307141aed26((string)chq["bstrBoundTo"]);
        chs.__ncd9eb770db970e4437e163cb((double)chq["lVolume"]);
        // Trailing stop, stop loss, take profit and product type are optional; a missing one is
        // not applied. A value of another type throws and is swallowed, so the order still goes
        // out. Any settings after the failing one are not applied.
        try
        {
	        chs.__na7b4993ce4da95ac11c194fb(chq.Contains("trailingStop") ? (bool)chq["trailingStop"] : false);
	        if (chq.ContainsKey("slPrice"))
	        	chs.__n6bb7b32dd8cc371e0c24b801 = (double)chq["slPrice"];
	        if (chq.ContainsKey("tpPrice"))
	        	chs.__n03ccfeb7a89487541e30986d = (double)chq["tpPrice"];
	        if (chq.ContainsKey("productType"))
	        	chs.__n03edf7b580e819c67cc4b68d = (ProductType)chq["productType"];
        } catch {}
        // The origin is set and the order submitted only when this check returns true. A false
        // result ends Run without a notification.
        if (chs.__n8914821c0efae38460e708e4(AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02(), false, null, true))
        {
          chs.__n1c2ff6577694a3eb91f9d997(PlacedFrom.PlacedFromWinPlus);
          chs.__ndd548457f37ddf3e49fbfeb1(null, false, null);
        }
      }
      catch (System.Exception)
      {
        SendNotification("Error occured during placing order. Order is not placed!");
      }
    }
    public override int GetActionCode()
    {
      return 6;
    }
    public override void AntiRun(object obj){}
    public override object Clone(Calendar.Alert newAlert)
    {
      // A table copied this way holds the same value objects as the original, but adding or
      // removing keys in one does not affect the other. The clone then subscribes for its own
      // instrument.
      var res = new PlaceOrderAction(newAlert);
      res.__n4c361607c7537b20e0b5fa44 = __n4c361607c7537b20e0b5fa44;
      if (chq != null)
      {
        var newParam = new Hashtable(chq);
        res.Unsubscribe();
        res.chq = newParam;
        res.SubscribeListener();
      }
      return res;
    }
    [System.ComponentModel.Browsable(false)]
    public override XmlElement XmlSettings
    {
      get
      {
        XmlElement el = base.XmlSettings;
        el.SetAttribute("ActionCode", GetActionCode().ToString());
        // Numbers are written with ToString and read back with double.Parse, both using the
        // current culture, so a saved element reads back correctly only under the same culture.
        if (chq != null)
        {
          el.SetAttribute("Account", (string)chq["pAcc"]);
          el.SetAttribute("Symbol", ((LorbeVik.Cache.Instruments.InstrumentDescription)chq["InstrumentDescription"]).Serialize());
          el.SetAttribute("Operation", ((int)chq["lBuySell"]).ToString());
          el.SetAttribute("Duration", ((int)chq["lTif"]).ToString());
          el.SetAttribute("OrderType", ((int)chq["lOrdType"]).ToString());
          el.SetAttribute("Amount", ((double)chq["lVolume"]).ToString());
          el.SetAttribute("Price", ((double)chq["dPrice"]).ToString());
          el.SetAttribute("BoundOrder", (string)chq["bstrBoundTo"]);
          if (chq.ContainsKey("dStopPrice"))
            el.SetAttribute("StopPrice", ((double)chq["dStopPrice"]).ToString());
          // ConfirmMessage is always written, so loading an element saved without a message puts
          // an empty string into confirmMessage.
          el.SetAttribute("ConfirmMessage", chq.ContainsKey("confirmMessage") ? chq["confirmMessage"].ToString() : "");
          if (chq.ContainsKey("slPrice"))
            el.SetAttribute("StopLoss", ((double)chq["slPrice"]).ToString());
          if (chq.ContainsKey("tpPrice"))
            el.SetAttribute("TakeProfit", ((double)chq["tpPrice"]).ToString());
          if (chq.ContainsKey("productType"))
          	el.SetAttribute("productType", chq["productType"].ToString());
        }
        return el;
      }
      set
      {
        // Unsubscribing has to come before chq changes, because SubscribeListener finds the
        // instrument to drop through chq.
        this.Unsubscribe();
        base.XmlSettings = value;
        // An element without Symbol leaves chq as it is, with no subscription.
        if (value.HasAttribute("Symbol"))
        {
          if (chq == null)
            chq = new Hashtable();
          else
            chq.Clear();
          chq["pAcc"] = value.Attributes["Account"].Value;
          chq["InstrumentDescription"] = Calendar.NumberFormat.__n97540b6aa145cf76d7b3e00d(value.Attributes["Symbol"].Value);
          chq["lBuySell"] = int.Parse(value.Attributes["Operation"].Value);
          chq["lTif"] = int.Parse(value.Attributes["Duration"].Value);
          chq["lOrdType"] = int.Parse(value.Attributes["OrderType"].Value);
          chq["lVolume"] = double.Parse(value.Attributes["Amount"].Value);
          chq["dPrice"] = double.Parse(value.Attributes["Price"].Value);
          chq["bstrBoundTo"] = value.Attributes["BoundOrder"].Value;
          if (value.HasAttribute("StopPrice"))
            chq["dStopPrice"] = double.Parse(value.Attributes["StopPrice"].Value);
          if (value.HasAttribute("ConfirmMessage"))
            chq["confirmMessage"] = value.Attributes["ConfirmMessage"].Value;
          if (value.HasAttribute("StopLoss"))
            chq["slPrice"] = double.Parse(value.Attributes["StopLoss"].Value);
          if (value.HasAttribute("TakeProfit"))
            chq["tpPrice"] = double.Parse(value.Attributes["TakeProfit"].Value);
          if (value.HasAttribute("productType"))
          	chq["productType"] = (ProductType)Enum.Parse(typeof(ProductType), value.Attributes["productType"].Value);
          this.SubscribeListener();
        }
      }
    }
    public override System.Collections.ArrayList Properties
    {
      get
      {
        System.Collections.ArrayList list = base.Properties;
        // The whole Hashtable goes to the editor as a single value.
        DynProperty item = new DynProperty("orderProps", chq, 172,
          "property.appearance");
        item.PropertyComment = Localization.Localizer.__n8d65d341c7c2363f50df522e("screen.tableAlerts.action.properties");
        list.Add(item);
        return list;
      }
    }
    public override void callBack(ArrayList v)
    {
      base.callBack(v);
      DynProperty property = DynProperty.FindProperty(v, "orderProps");
      // chq becomes the table the editor returns; the quote subscription is not touched here.
      if (property != null)
        chq = (Hashtable)property.Value;
    }
    /// <summary>
    /// Quote messages arrive here and are ignored.
    /// </summary>
    public void newQuote(QuoteMessage message) {}
    /// <summary>
    /// A cache update runs the subscription step again for the current instrument.
    /// </summary>
    private void OnCacheUpdated(object sender, System.EventArgs e)
    {
      this.SubscribeListener();
    }
    /// <summary>
    /// Add or remove listener from instrument update listeners
    /// </summary>
    /// <param name="subscribe">Methond run behavior</param>
    public async void SubscribeListener(bool subscribe = true)
    {
      // Being async void, this method returns to Unsubscribe, Dispose and other callers before the
      // lookup finishes, and they cannot wait for it.
      if (chq == null)
        return;
      //Listener as object is used to remove listener from cache queue
      LorbeVik.Cache.Instruments.InstrumentDescription instrument = chq.Contains("InstrumentDescription") ? (LorbeVik.Cache.Instruments.InstrumentDescription)chq["InstrumentDescription"] : null;
      Calendar.Instrument2 stateCahe = await ((Localization.__nde1d51a47cc36d5775d33c79)AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n3c0722cb62edbfa459e07457()).__n59a537591578da4652636197(instrument);
      // If the lookup finds nothing, or finds an object without a DataCache, nothing changes.
      if ((stateCahe != null) && (stateCahe.DataCache != null))
      {
        if (subscribe)
          stateCahe?.SubscribeListener(this, AppContext2.QuoteEvent.Quote);
        else
          stateCahe?.UnsubscribeListener(this, AppContext2.QuoteEvent.Quote);
      }
    }
    public void Unsubscribe()
    {
      this.SubscribeListener(false);
    }

    public override void Dispose()
    {
      // Drops the quote subscription, then hands the handler for OnCacheUpdated to the user's
      // second method, using a new delegate for the same method.
      this.Unsubscribe();
      AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n527267db9efde980a900d237(new EventHandler(this.OnCacheUpdated));
    }
  }
}
