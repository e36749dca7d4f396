using System;
using System.IO;
using System.Reflection;
using Triggers;
using UnityEngine;
using Xunit;

// Job 16: a trigger built through the engine's factories, on a TriggerController, fires its event, checks its
// conditions and runs its actions.
public class TriggersTests
{
	static Trigger Build(bool condition, string message)
	{
		World.Reset();
		ElementFactory.RegisterDefaults();
		var trigger = ScriptableObject.CreateInstance<Trigger>();
		trigger.name = "Tutorial";
		trigger.Initialize();
		trigger.DefineVariable(0, "counter");

		trigger.events = ScriptableObject.CreateInstance<Events>();
		trigger.events.Initialize(trigger);
		var elapsed = (TimeElapsedEvent)ElementFactory.CreateEvent(trigger, "Time", "Time Elapsed", trigger.events);
		elapsed.secondsEntry.value = 1f;
		trigger.events.Add(elapsed);

		trigger.conditions = (AndCondition)ElementFactory.CreateCondition(trigger, "Logic", "And");
		trigger.conditions.conditions = ScriptableObject.CreateInstance<Conditions>();
		trigger.conditions.conditions.Initialize(trigger, trigger.conditions);
		var check = ElementFactory.Create(new InvokerCreator<InvokerCondition>(typeof(Logic).GetMethod("ReturnBool")), trigger, trigger.conditions.conditions);
		check.descriptor.entries[0].value = condition;
		trigger.conditions.conditions.Add((Condition)check);

		trigger.actions = ScriptableObject.CreateInstance<Actions>();
		trigger.actions.Initialize(trigger);
		var log = ElementFactory.Create(new InvokerCreator<InvokerAction>(typeof(DebugFuncs).GetMethod("Log")), trigger, trigger.actions);
		log.descriptor.entries[0].value = message;
		trigger.actions.Add((Triggers.Action)log);
		var set = (SetVariableAction)ElementFactory.CreateAction(trigger, "Logic", "Set Variable", trigger.actions);
		set.varEntry.variableName = "counter";
		set.valueEntry.value = 5;
		trigger.actions.Add(set);
		return trigger;
	}

	static (TriggerController, StringWriter) Run(Trigger trigger, int frames)
	{
		var output = new StringWriter();
		Console.SetOut(output);
		var controller = new GameObject("Triggers").AddComponent<TriggerController>();
		controller.triggers.Add(trigger);
		EngineHost.Step(frames);
		return (controller, output);
	}

	[Fact]
	public void TimeElapsedTriggerRunsItsActionsAfterItsSeconds()
	{
		var (controller, output) = Run(Build(true, "wave incoming"), 50);
		Assert.DoesNotContain("wave incoming", output.ToString());
		Assert.Equal(0, controller.GetTrigger("Tutorial").GetVariable("counter").Get());

		EngineHost.Step(10);
		Assert.True(output.ToString().Contains("wave incoming"), output.ToString());
		Assert.Equal(5, controller.GetTrigger("Tutorial").GetVariable("counter").Get());
	}

	[Fact]
	public void FalseConditionStopsTheRun()
	{
		var (controller, output) = Run(Build(false, "wave incoming"), 100);
		Assert.DoesNotContain("wave incoming", output.ToString());
		Assert.Equal(0, controller.GetTrigger("Tutorial").GetVariable("counter").Get());
	}
}
