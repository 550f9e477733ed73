// Controls2.ThemedProgressBar: the themed progress bar, which the updater and the basket import name ProgressTracker.
global using ProgressTracker = Controls2.ThemedProgressBar;
