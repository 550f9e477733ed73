/*
 * A WPF Image that runs InitializeComponent and then takes an identifier from
 * GuidCreator.GetNewGuid, exposed read-only as Guid.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using j;
using ac;
using u;

namespace WPFControls
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [OriginalName("AdvancedImage")]
    public partial class AdvancedImage : Image, IGuidObject, System.Windows.Markup.IComponentConnector
    {
        public string Guid { get; private set; }

        public string Text
        {
            // Always empty; this image carries no text of its own.
            get { return System.String.Empty; }
        }

        public AdvancedImage()
        {
            this.InitializeComponent();
            Guid = GuidCreator.GetNewGuid();
        }
    }
}
