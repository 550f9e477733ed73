// the performance items of a strategy run on an account (Performance.IAccountPerformItems); the builder's panels
// and the script console export name it without its namespace.
global using IAccountPerformItems = Performance.IAccountPerformItems;
