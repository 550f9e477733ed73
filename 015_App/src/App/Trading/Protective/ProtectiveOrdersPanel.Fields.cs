using System.ComponentModel;

namespace App.Trading.Protective
{
    public partial class ProtectiveOrdersPanel
    {
        private IContainer components = null;
    }
}
