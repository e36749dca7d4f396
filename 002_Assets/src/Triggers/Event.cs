/*
 * Base for trigger events that hook in through Register and report through Fired.
 */
using System;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public abstract class Event : Element
    {
        public Action<object> Fired;

        public abstract void Register();

        public abstract void Unregister();
    }
}
