// Namespaces (hashed names) that files of this part import and that hold no type of the terminal:
// declaring them lets the imports resolve; a type that is still missing shows up as itself.

namespace __n63a4027e11aeab4498d90b82 { }
namespace __n3c2acbbd33134d44b42e9fe7 { }
namespace __n207e792794091da86ed3932c { }
namespace __n162bae62d219b375fa2ecb22 { }
namespace __n9c8ab9dd2ef65b60f2d3958e { }
namespace __n96041a226a964465808f2859 { }
namespace __n82ec3be4aa82f744fbf38ebd { }
namespace __n4d7058b255da3cec590db0c7 { }
namespace __n47aad0e00e4dd8088fc2d12d { }
namespace __n4213259fa8c174876b80601c { }

// Imported by the data-source box (Charting/DataSourcePanel.cs); its types (018 DataSources/) do not
// compile yet, so the namespace would vanish from the build with them.
namespace DataSources { }
