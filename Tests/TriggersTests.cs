using System;
using Triggers;
using UnityEngine;
using Xunit;

// Job 16: a trigger built through the engine's factories, on a TriggerController, fires its event, checks its
// conditions and runs its actions.
public class TriggersTests
{
	// A trigger built through the engine's factories whose event is a second's time, with empty conditions and actions.
	internal static Trigger AfterASecond()
	{
		ElementFactory.RegisterDefaults();
		var trigger = ScriptableObject.CreateInstance<Trigger>();
		trigger.Initialize();
		trigger.events = ScriptableObject.CreateInstance<Events>();
		trigger.events.Initialize(trigger);
		var elapsed = (TimeElapsedEvent)ElementFactory.CreateEvent(trigger, "Time", "Time Elapsed", trigger.events);
		elapsed.secondsEntry.value = 1f;
		trigger.events.Add(elapsed);
		trigger.conditions = (AndCondition)ElementFactory.CreateCondition(trigger, "Logic", "And");
		trigger.conditions.conditions = ScriptableObject.CreateInstance<Conditions>();
		trigger.conditions.conditions.Initialize(trigger, trigger.conditions);
		trigger.actions = ScriptableObject.CreateInstance<Actions>();
		trigger.actions.Initialize(trigger);
		return trigger;
	}

	static Trigger Build(bool match)
	{
		World.Reset();
		Trigger trigger = AfterASecond();
		trigger.name = "Tutorial";
		trigger.DefineVariable(0, "counter");
		var check = ElementFactory.Create(new InvokerCreator<InvokerCondition>(typeof(CustomTriggerFunctions).GetMethod("EntityTypeEquals")), trigger, trigger.conditions.conditions);
		check.descriptor.entries[0].value = EntityType.HumanPikeman;
		check.descriptor.entries[1].value = match ? EntityType.HumanPikeman : EntityType.ElfMelee;
		trigger.conditions.conditions.Add((Condition)check);

		var pause = ElementFactory.Create(new InvokerCreator<InvokerAction>(typeof(CustomTriggerFunctions).GetMethod("EnableTime")), trigger, trigger.actions);
		pause.descriptor.entries[0].value = false;
		trigger.actions.Add((Triggers.Action)pause);
		var set = (SetVariableAction)ElementFactory.CreateAction(trigger, "Logic", "Set Variable", trigger.actions);
		set.varEntry.variableName = "counter";
		set.valueEntry.value = 5;
		trigger.actions.Add(set);
		return trigger;
	}

	static TriggerController Run(Trigger trigger, int frames)
	{
		var controller = new GameObject("Triggers").AddComponent<TriggerController>();
		controller.triggers.Add(trigger);
		EngineHost.Step(frames);
		return controller;
	}

	[Fact]
	public void TimeElapsedTriggerRunsItsActionsAfterItsSeconds()
	{
		var controller = Run(Build(true), 50);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, controller.GetTrigger("Tutorial").GetVariable("counter").Get());

		EngineHost.Step(10);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(5, controller.GetTrigger("Tutorial").GetVariable("counter").Get());
	}

	[Fact]
	public void FalseConditionStopsTheRun()
	{
		var controller = Run(Build(false), 100);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, controller.GetTrigger("Tutorial").GetVariable("counter").Get());
	}
}
