using UnityEngine;

public class TutorialStatePopupIconContinue : TutorialStatePopupContinue
{
    // Icon to show on a GuidePopupIconExplaination ui component
    public string iconName;

    public override void OnEnterState()
    {
        base.OnEnterState();

        var comp = popupComp as GuidePopupIconExplaination;
        if (comp == null)
        {
            return;
        }

        comp.SetIconSprite(iconName);
    }
}
