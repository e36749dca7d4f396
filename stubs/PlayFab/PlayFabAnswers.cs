// Stand-in for the PlayFab SDK's request runner: a hidden object (kept across scene loads, made again if it was
// destroyed) whose Update hands each answer to its callback one frame after the call, as a network answer arrives.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PlayFab
{
	internal class PlayFabAnswers : MonoBehaviour
	{
		static PlayFabAnswers runner;
		readonly List<KeyValuePair<int, Action>> answers = new List<KeyValuePair<int, Action>>();

		internal static void Queue(Action answer)
		{
			if (runner == null)
			{
				var go = new GameObject("PlayFabAnswers");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				runner = go.AddComponent<PlayFabAnswers>();
			}
			runner.answers.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
		}

		internal static void Clear()
		{
			if (runner != null)
				runner.answers.Clear();
		}

		void Update()
		{
			foreach (KeyValuePair<int, Action> answer in answers.Where(a => a.Key < Time.frameCount).ToList())
			{
				answers.Remove(answer);
				try
				{
					answer.Value();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
