// Stand-in for the old PlayFab SDK's pieces that the game's own PlayFabData helper builds on: its singleton
// MonoBehaviour base and the logged-in event's delegate.
using UnityEngine;

namespace PlayFab
{
	public delegate void LoggedInEventHandler(string authKey);
}

namespace PlayFab.Internal
{
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
	{
	}
}
