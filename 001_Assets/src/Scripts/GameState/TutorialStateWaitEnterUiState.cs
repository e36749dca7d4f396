/// <summary>
/// Tutorial step whose entry only runs the base logic; onEnterState advances.
/// </summary>
public class TutorialStateWaitEnterUiState : TutorialState
{
    public string stateName;
    private EventDelegate hook;

    public override void OnEnterState()
    {
        base.OnEnterState();
    }

    void onEnterState()
    {
        MoveToNextState();
    }
}
