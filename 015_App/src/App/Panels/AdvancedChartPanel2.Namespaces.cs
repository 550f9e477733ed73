// Namespaces the chart panel's pieces import that hold no type of this program (their types live elsewhere now).
namespace Messaging { }
namespace ChartHandlers { }
