// Namespaces the 004 files import (`using X;`) that hold none of the client API's or the program's
// types, or whose types are declared in other namespaces. Declaring them lets those using lines
// stand; a type a file needs from one of them is still reported missing until it is written or
// joined.

namespace FloatingWindows { }
namespace LabeledItems { }
namespace NamedItems { }
namespace QuickTables2 { }
namespace SettingRows { }
namespace TableLookup { }
namespace TableRows { }
namespace UiAttributes { }
namespace __n7e0fa4a557af8addfd02e6a5 { }
namespace __nb94ddde254fc114687f65694 { }
namespace l { }
namespace __n3008c09e64ffbb286ccb09ac { }
