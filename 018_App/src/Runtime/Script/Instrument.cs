/*
 * Holds a single cjc reference, and disposing it or finalizing it drops that reference, after
 * which ToString returns an empty string instead of FullName.
 */
using System;
using aw;

namespace Runtime.Script 
{
  [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
  internal sealed class Instrument : IDisposable
	{
    private cjc _instrument;
    internal cjc OriginalInstrument => _instrument;

    internal Instrument(cjc instrument) { _instrument = instrument; }
	  /// <summary>
	  /// The finalizer only routes to the explicit Dispose, which just clears the field and
	  /// releases nothing else.
	  /// </summary>
	  ~Instrument() { ((IDisposable)this).Dispose(); }

    void IDisposable.Dispose() { _instrument = null; }

    public override string ToString() {
      if (_instrument == null) return "";
      return _instrument.FullName;
    }
	}
}
