/*
 * Credits screen that closes by popping its state when either button is pressed, or when
 * FinishedCredits runs.
 */
using UnityEngine;

public class CreditsScreen : UIScreen
{
	public UIButton screenButton;
	public UIButton exitButton;
	
	public void Awake()
	{
		if (screenButton != null)
			EventDelegate.Add(screenButton.onClick, OnScreenPressed);

		if (exitButton != null)
			EventDelegate.Add(exitButton.onClick, OnScreenPressed);
	}
	
	public void OnScreenPressed()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(false);
	}
	
	/// <summary>
	/// Hands OnScreenPressed to InvokeAsCoroutine with 2.0f, so the close is deferred rather than
	/// immediate.
	/// </summary>
	public void FinishedCredits()
	{
		this.InvokeAsCoroutine(OnScreenPressed, 2.0f);
	}
}
