using System;
using System.Collections.Generic;
using App.Commands;
using App.PanelGroups;
using App.Shared;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Interop;

namespace App.Routing.Action {
    /// <summary>
    /// action/settext: writes the text into a control of a panel (a box, the symbol lookup, a password box).
    /// </summary>
    class ActionLeafTwo : Model.Command {
        public override string Description => "Allow set text of control of panel (Parameters: {\"GUID\":\"panel GUID\",\"controlGUID\":\"GUID\",\"text\":\"text\"})";

        public override List<string> Aliases => new List<string> { "settext" };

        public override ApiResponse Execute(string request) {
            var param = JsonHelper.Deserialize<ControlRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem element = param.FindElement(out ApiResponse error);
            if (element == null)
                return error;

            if (param.Text == null)
                return ApiResponse.UseCorrectParameters;
            bool set = element is System.Windows.Forms.Control control ? SetControlText(control, param.Text) : SetElementText(element, param.Text);
            if (!set)
                return ApiResponse.CreateErrorResponse("Text isn't set");
            return ApiResponse.CreateSuccessResponce(null, null);
        }

        /// <summary>
        /// A Windows Forms control takes the text as the helper for any element gives it (that
        /// helper names WPF types, which the runtime must load before it runs it): the symbol
        /// lookup then takes the focus and loads the instrument of the text.
        /// </summary>
        private static bool SetControlText(System.Windows.Forms.Control control, string text) {
            try {
                JsonHelper.tm(control, delegate {
                    control.Text = text;
                    if (control is AccountLookup.AdvancedSymbolLookup lookup) {
                        ((IIdentifiedItem)lookup).TryFocus();
                        lookup.loadInstrument();
                    }
                });
                return true;
            } catch {
                return false;
            }
        }

        private static bool SetElementText(IIdentifiedItem element, string text) {
            return element.SetText(text);
        }
    }
}
