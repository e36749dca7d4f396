/*
 * Base for trigger steps that do work when Run is called.
 */
using System;

namespace Triggers
{
    [Serializable]
    public abstract class Action : Element
    {
        public abstract void Run();
    }
}
