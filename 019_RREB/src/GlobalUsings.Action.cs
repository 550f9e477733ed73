// a callback without arguments or result (timer ticks of the main window, UI updates posted with BeginInvoke)
// is System.Action; the files name it ActionCallback.
global using ActionCallback = System.Action;
