// Stand-in for console namespaces that the plug-in imports without using a type from them:
// each holds only a marker so that the imports stay valid.
namespace Talrelor.Console.CommonForms { internal static class NamespaceMarker { } }
namespace GalleVan.Altus.IRemoteA30FL { internal static class NamespaceMarker { } }
namespace Crownwood.DotNetMagic.Docking { internal static class NamespaceMarker { } }
