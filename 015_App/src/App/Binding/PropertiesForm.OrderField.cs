using System;

namespace App.Binding
{
    partial class PropertiesForm
    {
        /// <summary>
        /// The "new order" button of an order field (type 172): the field gets a new order (an empty order request, the
        /// order the alert places is then set up from it) and the button's description shows it.
        /// </summary>
        private static void HandleNewOrderClicked(object sender, EventArgs e)
        {
            ActionButtonEditor editor = sender as ActionButtonEditor;
            if (editor == null || !(editor.Tag is BindingRelation))
            {
                return;
            }
            BindingRelation relation = (BindingRelation)editor.Tag;
            Instruments2.OrderParameters parameters = new Instruments2.OrderParameters();
            relation.Field.Value = parameters;
            editor.SetDescription(OrderFormatting.ParamTableFormatter.DescribeParams(parameters));
            RaiseRelation(relation);
        }
    }
}
