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

namespace UnityEngine.UI
{
	internal static class Imported
	{
	}
}

namespace UnityEngine.Networking
{
	internal static class Imported
	{
	}
}

namespace UnityEngine.Analytics
{
	internal static class Imported
	{
	}
}

namespace UnityEngineInternal
{
	internal static class Imported
	{
	}
}

namespace Soomla.Levelup
{
	internal static class Imported
	{
	}
}

namespace Soomla.Profile
{
	internal static class Imported
	{
	}
}
