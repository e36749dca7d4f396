/// <summary>
/// Holds a callback to fire partway through an animation. CalculateFrame turns the main or variant
/// fraction into a frame index, which stays -1 until it is calculated.
/// </summary>
public class KeyFrameEvent
{
    public int _frameToFireEvent = -1;
    public float _percentToFireEvent;
    public float _percentToFireVariantEvent;
    public EventDelegate _onNotify;

    public KeyFrameEvent(EventDelegate eventToExecute, float fireOnPercent, float fireOnPercentVariant)
    {
        _onNotify = eventToExecute;
        _percentToFireEvent = fireOnPercent;
        _percentToFireVariantEvent = fireOnPercentVariant;
    }

    public KeyFrameEvent(EventDelegate eventToExecute, float fireOnPercent = -1)
    {
        _onNotify = eventToExecute;
        _percentToFireEvent = fireOnPercent;
        _percentToFireVariantEvent = fireOnPercent;
    }

    public void CalculateFrame(int numAnimationFrames, bool useVariant = false)
    {
        // The result is truncated toward zero: for example, 45 frames at 0.5 gives frame 22.
        _frameToFireEvent = useVariant ? (int)(numAnimationFrames * _percentToFireVariantEvent) : (int)(numAnimationFrames * _percentToFireEvent);
    }
}
