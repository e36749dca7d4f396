// Stand-in for namespaces that the game only imports with a using line and uses nothing from.
namespace Vexe.Runtime.Extensions
{
	internal static class Imported
	{
	}
}

namespace Coherent.UI.Binding
{
	internal static class Imported
	{
	}
}

namespace UnityEngine.Events
{
	internal static class Imported
	{
	}
}
