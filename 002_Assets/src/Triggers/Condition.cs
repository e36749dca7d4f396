/*
 * Base for trigger tests that give true or false when evaluated.
 */
using System;

namespace Triggers
{
    [Serializable]
    public abstract class Condition : Element
    {
        public abstract bool Evaluate();
    }
}
