/*
 * Constructors of two abstract renderer bases: the ladder base stores the ladder model, and the
 * settings base passes the model up and also stores the scalper settings.
 */
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Scalper;

namespace App.Scalper.Rendering
{
    internal abstract partial class LadderRendererBase : ScalperRendererBase
    {
        public LadderRendererBase(ScalperLadder model)
        {
            _model = model;
        }

    }

    internal abstract partial class SettingsRendererBase : LadderRendererBase
    {
        public SettingsRendererBase(ScalperSettings settings, ScalperLadder model)
            : base(model)
        {
            _settings = settings;
        }
    }
}
