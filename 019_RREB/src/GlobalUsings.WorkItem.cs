// The other names of Charting.WorkItem (a job for the table workers: a callback and its state).
global using BackgroundJob = Charting.WorkItem;
