// Namespaces that hold no members of their own; a namespace exists in an assembly only through a
// type, so each holds an empty NamespaceDoc.
namespace PeldaRa.Resources.Strings { internal static class NamespaceDoc { } }
namespace PeldaRa.Resources.Menu.ControlMenu { internal static class NamespaceDoc { } }
namespace PeldaRa.Resources.Setup { internal static class NamespaceDoc { } }
namespace PeldaRa.Resources.Classes { internal static class NamespaceDoc { } }
