/*
 * Condition whose result is the value returned by its invoker. The invoker's descriptor is rebound
 * after loading and on copy, in the same way as for the invoker action.
 */
using System;
using UnityEngine;
namespace Triggers
{
    [Serializable]
    public class InvokerCondition : Condition, IInvokerElement, ISerializationCallbackReceiver
    {
        [SerializeField]
        private Invoker _invoker;
        public Invoker invoker
        {
            get { return this._invoker; }
            set { this._invoker = value; }
        }

        public override bool Evaluate()
        {
            // The result is unboxed to bool, so the member must return a boolean. Any other type
            // throws InvalidCastException, and a null result throws NullReferenceException.
            return (bool) this.invoker.Invoke();
        }

        public void OnAfterDeserialize()
        {
            this._invoker.descriptor = this.descriptor;
        }

        public void OnBeforeSerialize()
        {
            
        }

        public override Element DeepCopy(Trigger trigger, Element parent = null)
        {
            InvokerCondition e = base.DeepCopy(trigger, parent) as InvokerCondition;

            e.invoker = new Invoker(this.invoker, e.descriptor);

            return e;
        }
    }
}
