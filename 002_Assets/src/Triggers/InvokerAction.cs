/*
 * Action that runs its invoker and discards the returned value. The invoker reads its arguments
 * from this action's descriptor.
 */
using System;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public class InvokerAction : Action, IInvokerElement, ISerializationCallbackReceiver
    {
        [SerializeField]
        private Invoker _invoker;
        public Invoker invoker
        {
            get { return this._invoker; }
            set { this._invoker = value; }
        }

        public override void Run()
        {
            this.invoker.Invoke();
        }

        public void OnAfterDeserialize()
        {
            // The invoker's descriptor is not serialized, so after loading it is pointed back at
            // this action's descriptor.
            this._invoker.descriptor = this.descriptor;
        }

        public void OnBeforeSerialize()
        {
            
        }

        public override Element DeepCopy(Trigger trigger, Element parent = null)
        {
            InvokerAction e = base.DeepCopy(trigger, parent) as InvokerAction;

            // The copy gets a new invoker bound to the copy's own descriptor rather than to this
            // one.
            e.invoker = new Invoker(this.invoker, e.descriptor);

            return e;
        }
    }
}
