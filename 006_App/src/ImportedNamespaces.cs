// Namespaces the 006 files import (`using X;`) that hold none of the plug-in's or the program's types.
// Declaring them lets those using lines stand; a type a file needs from one of them is still reported
// missing until it is written. Names also used as a type or alias name (ConnectionSettings, Terminal)
// are left out: a namespace of that name would hide the type.

namespace AdditionalProperties { }
namespace App.Trading.Handlers { }
namespace App.Trading.Protocol { }
namespace App.Trading.Transfers { }
namespace CandleStorage { }
namespace CertificateChecks { }
namespace CoreServices { }
namespace Creators { }
namespace Export { }
namespace Fields { }
namespace FileSystem { }
namespace Formatting { }
namespace Helpers { }
namespace HistoryData { }
namespace HistoryUpdating { }
namespace JsonRecords { }
namespace Logging { }
namespace LorbeVik.Cache.User { }
namespace LorbeVik.Common.Constants { }
namespace LorbeVik.Core_API.Services { }
namespace LorbeVik.Core_API.WebSocket { }
namespace MessageLog { }
namespace MessageViews { }
namespace Messages3 { }
namespace Messaging2 { }
namespace ProviderMessages { }
namespace ReloadHistory { }
namespace Responses { }
namespace Risk { }
namespace RuntimeInfo { }
namespace SeriesConverters { }
namespace SpreadHistory { }
namespace Tracing { }
namespace TradingMessages { }
namespace VisualTrace { }
namespace com.TalnoNor.Data.message.controller { }
namespace com.TalnoNor.Trading.message.controller { }
namespace com.TalnoNor.Trading.wpBuilder.security.shared { }
