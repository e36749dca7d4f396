/*
 * An action that runs its nested actions repeatedly while its nested conditions evaluate true. The
 * conditions are checked before every pass, so the actions may run zero times. It destroys or
 * deep-copies those children together with itself.
 */
using System;
using Triggers;
using UnityEngine;

using Object = UnityEngine.Object;

namespace Triggers
{
	[Serializable]
	public class WhileAction : Action
	{
		[NonSerialized]
		public bool expanded = true;
		public Conditions conditions;
		public Actions actions;

		public override void Run()
		{
			while(conditions.Evaluate())
			{
				actions.Run();
			}
		}

		protected virtual void OnDestroy()
		{
			Object.DestroyImmediate(conditions, true);
			Object.DestroyImmediate(actions, true);
		}

		public override Element DeepCopy(Trigger trigger, Element parent = null)
		{
			var copy = base.DeepCopy(trigger, parent) as WhileAction;
			copy.conditions = conditions.DeepCopy(trigger, copy) as Conditions;
			copy.actions = actions.DeepCopy(trigger, copy) as Actions;
			return copy;
		}
	}
}
