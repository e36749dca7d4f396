using UnityEngine;

// A tutorial popup with an explanation. Its continue button closes it and tells which popup of the tutorial
// sequence was closed.
public class GuidePopupExplaination : MonoBehaviour
{
	public UIButton continueButton;
	public UILabel explainLabel;

	// The place of this popup in its tutorial sequence
	public int popUpNumber;

	protected virtual void Awake()
	{
		if (continueButton != null)
		{
			EventDelegate.Add(continueButton.onClick, Close);
		}
	}

	public void SetExplainString(string explainStr)
	{
		explainLabel.text = explainStr;
	}

	void Close()
	{
		Destroy(gameObject);
		if (SingletonMonobehavior<CommandController>.Exists)
		{
			SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandTutorialDialogDisabled(popUpNumber));
		}
	}
}
