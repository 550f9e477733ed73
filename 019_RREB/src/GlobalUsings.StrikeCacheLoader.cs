// The other names of App.Pricing.StrikeCacheLoader.
global using OptionStrikesData = App.Pricing.StrikeCacheLoader;
