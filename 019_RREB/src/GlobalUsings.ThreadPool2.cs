// the panels' background work runs through Core2.ThreadPool2; some files name it ThreadPoolRunner.
global using ThreadPoolRunner = Core2.ThreadPool2;
