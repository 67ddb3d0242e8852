// Namespaces that files import without using anything from them.
namespace AlteZo.UI { }
namespace AlteZo.Util { }
namespace AlteZo.PB { }
namespace AlteZo.PB.Property { }
namespace EasyAssetStreaming { }
