/*
 * Base ScriptableObject for every trigger part, holding its category, descriptor, owning trigger
 * and parent. OnEnable guarantees a descriptor and Initialize binds trigger and parent. DeepCopy
 * clones the object with Unity's Instantiate, rebinds it and copies the descriptor, and subclasses
 * extend DeepCopy to copy their children.
 */
using System;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public abstract class Element : ScriptableObject
    {
        public string category;
        public Descriptor descriptor;
        public Element parent;

        [HideInInspector] public bool locked = false;
        public Trigger trigger;

        protected virtual void OnEnable()
        {
            if (descriptor == null)
                descriptor = new Descriptor();
        }

        public virtual void Initialize(Trigger trigger, Element parent = null)
        {
            this.trigger = trigger;
            this.parent = parent;
        }

        public virtual Element DeepCopy(Trigger trigger, Element parent = null)
        {
            var copy = Instantiate(this) as Element;
            copy.trigger = trigger;
            copy.parent = parent;
            copy.descriptor = descriptor.DeepCopy(trigger);
            copy.category = category;
            return copy;
        }
    }
}
