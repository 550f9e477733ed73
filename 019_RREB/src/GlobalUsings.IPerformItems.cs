// the performance items of a strategy run, a back-test result or an account (Performance.IPerformItems); the
// builder's panels name it without its namespace, or as BackTestingResult./Indicators. of other renderings.
global using IPerformItems = Performance.IPerformItems;
