// The aggressor balance panel (its ToString is "NAME_AGGRESSOR_BALANCE_PANEL_NEW") under the name the UI helper finds it by.
global using AggregationBalancePanelNew = Positions.AggressorBalancePanel;
