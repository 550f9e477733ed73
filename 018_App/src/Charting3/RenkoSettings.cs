/*
 * Holds the Renko chart options, converting them to and from the '$'-separated key kept in the
 * time frame and exposing them as editable dynamic properties. The key constructor reads brick
 * size and style, then optional extension/inversion and wicks/current-bar pairs, then the break
 * flag. AdditionalKey writes all seven fields back in that order, with the style as its number.
 * callBack copies edited values back under the names Properties uses. Both constructors set
 * extension and inversion to 100 for any style other than the two advanced ones.
 */
using com.TalnoNor.Trading.cash;
using System;
using System.Collections;
using Charting;

namespace Charting3
{
  public class RenkoSettings : ChartMode
  {
    /// <summary>
    /// The field initialisers are the defaults for fields a short key leaves out: brick 10, 100
    /// percent extension and inversion, current bar built, and wicks and strict breaks off.
    /// </summary>
    private int _brickSize = 10;
    private RenkoStyle _style;
    private int _extension = 100;
    private int _inversion = 100;
    private bool _showWicks;
    private bool _buildCurrentBar = true;
    private bool _newBoxOnBreak;

    public int BrickSize => this._brickSize;

    public RenkoStyle Style => this._style;

    public int Extension => this._extension;

    public int Inversion => this._inversion;

    public bool ShowWicks => this._showWicks;

    public bool BuildCurrentBar => this._buildCurrentBar;

    public bool NewBoxOnBreak => this._newBoxOnBreak;

    public RenkoSettings(
      RenkoStyle style,
      int brickSize,
      int extension,
      int inversion,
      bool showWicks,
      bool buildCurrentBar,
      bool newBoxOnBreak)
    {
      this._style = style;
      this._brickSize = brickSize;
      this._extension = extension;
      this._inversion = inversion;
      this._showWicks = showWicks;
      this._buildCurrentBar = buildCurrentBar;
      this._newBoxOnBreak = newBoxOnBreak;
      this.ResetAdvancedValues();
    }

    public RenkoSettings(string additionalKey = "")
    {
      if (string.IsNullOrEmpty(additionalKey))
      {
        this._brickSize = 10;
        this._style = RenkoStyle.Classic;
      }
      else
      {
        string[] strArray = additionalKey.Split(new char[1]
        {
          '$'
        }, StringSplitOptions.RemoveEmptyEntries);
        this._brickSize = Convert.ToInt32(strArray[0]);
        // Enum.Parse accepts the style's name or its number, so keys written by AdditionalKey,
        // which store the number, can be read back.
        this._style = (RenkoStyle) Enum.Parse(typeof (RenkoStyle), strArray[1]);
        if (strArray.Length > 3)
        {
          // Extension and inversion are read as a pair, and ShowWicks and BuildCurrentBar
          // likewise; a key with a lone third field keeps the default pair.
          this._extension = Convert.ToInt32(strArray[2]);
          this._inversion = Convert.ToInt32(strArray[3]);
        }
        if (strArray.Length > 4)
        {
          // Convert.ToBoolean reads the True/False text that bool.ToString produces in
          // AdditionalKey.
          this._showWicks = Convert.ToBoolean(strArray[4]);
          this._buildCurrentBar = Convert.ToBoolean(strArray[5]);
        }
        if (strArray.Length > 6)
          this._newBoxOnBreak = Convert.ToBoolean(strArray[6]);
      }
      this.ResetAdvancedValues();
    }

    public override ChartDataType ChartDataType => ChartDataType.Renco;

    public override string AdditionalKey => this.BrickSize.ToString() + "$" + ((int) this.Style).ToString() + "$" + this.Extension.ToString() + "$" + this.Inversion.ToString() + "$" + this.ShowWicks.ToString() + "$" + this.BuildCurrentBar.ToString() + "$" + this.NewBoxOnBreak.ToString();

    /// <summary>
    /// The names given here must match the names callBack reads.
    /// </summary>
    public override ArrayList Properties => new ArrayList()
    {
      new DynProperty("Size", this.BrickSize, 0, "property.appearance"),
      new DynProperty("Style", this.Style, 27, "property.appearance", new ArrayList(Enum.GetValues(typeof (RenkoStyle))).ToArray()),
      new DynProperty("Extension", this.Extension, 0, "property.appearance"),
      new DynProperty("Inversion", this.Inversion, 0, "property.appearance"),
      new DynProperty(nameof (ShowWicks), this.ShowWicks, 4, "property.appearance"),
      new DynProperty(nameof (BuildCurrentBar), this.BuildCurrentBar, 4, "property.appearance"),
      new DynProperty(nameof (NewBoxOnBreak), this.NewBoxOnBreak, 4, "property.appearance")
    };

    public override void callBack(ArrayList v)
    {
      this._brickSize = (int) DynProperty.GetValue(v, "Size", this.BrickSize);
      this._style = (RenkoStyle) DynProperty.GetValue(v, "Style", this.Style);
      this._extension = (int) DynProperty.GetValue(v, "Extension", this.Extension);
      this._inversion = (int) DynProperty.GetValue(v, "Inversion", this.Inversion);
      this._showWicks = (bool) DynProperty.GetValue(v, "ShowWicks", this.ShowWicks);
      this._buildCurrentBar = (bool) DynProperty.GetValue(v, "BuildCurrentBar", this.BuildCurrentBar);
      this._newBoxOnBreak = (bool) DynProperty.GetValue(v, "NewBoxOnBreak", this.NewBoxOnBreak);
    }

    /// <summary>
    /// Clone goes through the full constructor, so ResetAdvancedValues runs again on the copy.
    /// </summary>
    public override object Clone() => new RenkoSettings(this._style, this._brickSize, this._extension, this._inversion, this._showWicks, this._buildCurrentBar, this._newBoxOnBreak);

    /// <summary>
    /// Styles other than the two advanced ones always use 100 percent, the neutral setting that
    /// leaves a full brick for both reversal and continuation.
    /// </summary>
    private void ResetAdvancedValues()
    {
      if (this._style == RenkoStyle.AdvancedClassic || this._style == RenkoStyle.AdvancedHighLow)
        return;
      this._inversion = 100;
      this._extension = 100;
    }
  }
}
