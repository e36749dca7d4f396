/// <summary>
/// A menu's hooks: it is given context data, then entered and exited.
/// </summary>
public interface IMenuContext
{
    void SetContext(object contextData);

    void OnEnter();

    void OnExit();
}
