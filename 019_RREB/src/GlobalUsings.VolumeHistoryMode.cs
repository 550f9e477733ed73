// The other names of Charting3.VolumeHistoryMode.
global using VolumeHistoryKind = Charting3.VolumeHistoryMode;
