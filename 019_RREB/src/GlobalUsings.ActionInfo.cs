// a hotkey action is AccountSelection.ActionInfo (the hotkey classes name it OrderActionBase).
global using OrderActionBase = AccountSelection.ActionInfo;
