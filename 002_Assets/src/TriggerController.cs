using UnityEngine;
using System.Collections.Generic;

using Triggers;

public class TriggerController : MonoBehaviour
{
	[Triggers.Action("Trigger", "Get Trigger", 
		"Get trigger named [0:trigger name] on [c:controller]")]
	public Triggers.Trigger GetTrigger(string name)
	{
		// Matches by prefix and returns the first match in list order, so "Door" also matches
		// "Door2". A null name throws from StartsWith.
		foreach(var t in this.triggers)
		{
			if(t != null && t.name.StartsWith(name))
			{
				return t;
			}
		}

		return null;
	}

	public static Triggers.Trigger GetTriggerOn(TriggerController controller, string name)
	{
		return controller.GetTrigger(name);
	}

	[Tooltip("Assets that will be cloned at runtime.")]
	public List<Trigger> triggers = new List<Trigger>();

	// Use this for initialization
	void Start()
	{
		// Clone triggers.
		for(int i = 0; i < this.triggers.Count; ++i)
		{
			if(this.triggers[i] == null)
				continue;
			// Each controller works on deep copies, so the shared assets are not mutated at
			// runtime. The copy's controller points back here.
			this.triggers[i] = this.triggers[i].DeepCopy();
			this.triggers[i].controller = this;
		}

		// Hack to make sure triggers are registered after other scripts subscribe
		// to events they might be interested in.
		Invoke("RegisterTriggerEvents", 0.1f);
	}

	private bool eventsRegisteredOnce = false;

	// There was a problem when triggers would register too early - before other scripts
	// started, thus not catching the events.
	private void RegisterTriggerEvents()
	{
		// OnEnable runs before Start, so this flag keeps it from registering until the delayed
		// first registration has happened.
		eventsRegisteredOnce = true;
		foreach(var trigger in this.triggers)
		{
			if(trigger != null)
				trigger.RegisterEvents();
		}
	}

	void OnEnable()
	{
		if(eventsRegisteredOnce)
			RegisterTriggerEvents();
	}

	void OnDisable()
	{
		// Pairs with OnEnable, so a disabled controller's triggers stop receiving events.
		foreach(var trigger in this.triggers)
		{
			if(trigger != null)
				trigger.UnregisterEvents();
		}
	}

	void OnDestroy()
	{

	}
}
