using App.Panels;
using com.TalnoNor.Trading.commons.external;

namespace ExternalComponentPanels
{
    partial class ExternalComponentPanel
    {
        /// <summary>The plug-in component the panel shows.</summary>
        private IExternalComponent wrappedComponent;

        /// <summary>The header buttons a full-mode component asks for.</summary>
        private HeaderButtonFlags _FTStatus;

        private bool _AllowSymbolLinking;
        private bool _AllowAccountLinking;
        private bool _HasToolBar;

        /// <summary>Whether the panel has a location of its own (kept when the plug-in is reloaded).</summary>
        public bool HasLocation { get; set; }
    }
}
