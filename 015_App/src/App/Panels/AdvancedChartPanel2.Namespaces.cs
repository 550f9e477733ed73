// Namespaces the chart panel's pieces and the script lookup import that hold no type of this program (their types live elsewhere now).
namespace Messaging { }
namespace ChartHandlers { }
namespace Search { }
