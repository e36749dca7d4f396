/*
 * A named baked clip with its frames and a per-frame timing value.
 */
using System.Collections.Generic;

public class AKAnimation
{
    public List<AnimationFrame> frames;
    public float frameSpeed;
    public string name;
}
