// The other names of Charting3.VolumeHistoryMode.
global using VolumeHistoryKind = Charting3.VolumeHistoryMode;
global using __n5a36322f7bdc8d0fee8426fc = Charting3.VolumeHistoryMode;
