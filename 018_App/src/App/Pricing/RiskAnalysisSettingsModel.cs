/*
 * Holds visibility state for option series. Each SerieVisibility pairs an ExpiryDate with one
 * SourceVisibility per source, created only for Execution and Internal, so indexing any other
 * PermissionFlags key throws. A SourceVisibility starts visible and unlocked. SerieSourceChange
 * carries one requested change: the series, the source and the new visibility value.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using OrderTypes;

namespace App.Pricing
{
    public class SerieVisibility
    {
        public ExpiryDate serieInfo;
        public Dictionary<PermissionFlags, SourceVisibility> visibilityBySource;

        public SerieVisibility(ExpiryDate serieInfo)
        {
            this.serieInfo = serieInfo;            
            visibilityBySource = new Dictionary<PermissionFlags, SourceVisibility>
            {
               {PermissionFlags.Execution, new SourceVisibility()},
               {PermissionFlags.Internal, new SourceVisibility()}
            };
        }
    }

    public class SourceVisibility
    {
        public bool Locked;
        public bool Visible;

        public SourceVisibility()
        {
            Visible = true;
        }
    }

    public class SerieSourceChange
    {
        public ExpiryDate serie;
        // Source
        public PermissionFlags source;
        // новый-новое значения для isVisible
        public bool value;

        public SerieSourceChange(ExpiryDate serieInfo, PermissionFlags source, bool value)
        {
            this.serie = serieInfo;
            this.source = source;
            this.value = value;
        }
    }
}
