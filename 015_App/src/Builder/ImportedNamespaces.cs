// A namespace the backtest settings import (Builder/BackTestSettings.cs: `using ScriptInfo;`) that no file declares and
// no file names a type of; it stands here so that the import resolves.
namespace ScriptInfo { }
