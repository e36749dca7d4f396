/// <summary>
/// Tutorial step whose entry only runs the base logic; onExitState advances.
/// </summary>
public class TutorialStateWaitExitUiState : TutorialState
{
    public string stateName;
    private EventDelegate hook;

    public override void OnEnterState()
    {
        base.OnEnterState();
    }

    void onExitState()
    {
        MoveToNextState();
    }
}
