/*
 * Keeps registries of element creators for actions, conditions and events, each keyed first by
 * category and then by name, and builds elements from them. A creator is registered once and
 * looked up by the category and name a caller passes. Every element made through Create is
 * announced on ElementCreated so listeners can react. RegisterDefaults fills the registries with
 * the built-in logic and time elements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Triggers
{
    public static class ElementFactory
    {
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public static event Action<Element> ElementCreated = (param0) => { };

        /// <summary>
        /// Maps category to name to creator; for example, Logic then For Loop leads to the
        /// ForAction creator.
        /// </summary>
        private static Dictionary<string, Dictionary<string, ElementCreator>> actionCreators =
            new Dictionary<string, Dictionary<string, ElementCreator>>();

        private static Dictionary<string, Dictionary<string, ElementCreator>> conditionCreators =
            new Dictionary<string, Dictionary<string, ElementCreator>>();

        private static Dictionary<string, Dictionary<string, ElementCreator>> eventCreators =
            new Dictionary<string, Dictionary<string, ElementCreator>>();

        public static void RegisterDefaults()
        {
            // Only the action and condition tables are cleared here. Event creators already
            // present stay, and re-adding the same names changes nothing because registration
            // keeps the first creator.
            actionCreators.Clear();
            conditionCreators.Clear();
            RegisterActionCreator(new ElementCreator<WhileAction>("Logic", "While Loop",
                "While (All Conditions are True) do (Actions)"));
            RegisterActionCreator(new ElementCreator<IfThenElseAction>("Logic", "If Then Else",
                "If (All Conditions are True) then do (Then Actions) else do (Else Actions)"));
            RegisterActionCreator(new ElementCreator<ForAction>("Logic", "For Loop",
                "For each [0:variable] from [1:from] to [2:to], do (Actions)"));
            RegisterActionCreator(new ElementCreator<SetVariableAction>("Logic", "Set Variable", "Set [0:variable] = [1:value]"));
            RegisterActionCreator(new ElementCreator<SetMemberAction>("Logic", "Set Member", "Set [0:object].[1:member] = [2:value]"));
            RegisterConditionCreator(new ElementCreator<AndCondition>("Logic", "And", "And - All (Conditions) are true"));
            RegisterConditionCreator(new ElementCreator<OrCondition>("Logic", "Or", "Or - Any (Conditions) are true"));
            RegisterEventCreator(new ElementCreator<TimeElapsedEvent>("Time", "Time Elapsed", "Elapsed game time is[0:seconds]seconds"));
            RegisterEventCreator(new ElementCreator<PeriodicEvent>("Time", "Periodic Event", "Every[0:seconds]seconds of game time"));
        }

        /// <summary>
        /// All the Create methods pass through here, so ElementCreated fires for each new element.
        /// </summary>
        public static Element Create(ElementCreator creator, Trigger trigger, Element parent = null)
        {
            var element = creator.Create(trigger, parent);
            ElementCreated(element);
            return element;
        }

        public static Action CreateAction(Trigger trigger, string category, string name, Element parent = null)
        {
            // Both the category and the name must be registered, or this throws before any element
            // is made.
            if (!(actionCreators.ContainsKey(category) && actionCreators[category].ContainsKey(name)))
            {
                throw new Exception("Creator for action type " + category + "." + name + " has not been registered with the factory.");
            }
            // The cast uses as, so a creator registered here whose element is not an Action gives
            // null.
            return Create(actionCreators[category][name], trigger, parent) as Action;
        }

        public static Condition CreateCondition(Trigger trigger, string category, string name, Element parent = null)
        {
            if (!(conditionCreators.ContainsKey(category) && conditionCreators[category].ContainsKey(name)))
            {
                throw new Exception("Creator for condition type " + category + "." + name + " has not been registered with the factory.");
            }
            // As with actions, an element that is not a Condition comes back as null.
            return Create(conditionCreators[category][name], trigger, parent) as Condition;
        }

        public static Event CreateEvent(Trigger trigger, string category, string name, Element parent = null)
        {
            if (!(eventCreators.ContainsKey(category) && eventCreators[category].ContainsKey(name)))
            {
                throw new Exception("Creator for event type " + category + "." + name + " has not been registered with the factory.");
            }
            // An element that is not an Event comes back as null.
            return Create(eventCreators[category][name], trigger, parent) as Event;
        }

        public static void RegisterActionCreator(ElementCreator creator)
        {
            // The category table is created on first use. A second creator with a name already
            // taken in that category is ignored without error.
            if (!actionCreators.ContainsKey(creator.category))
                actionCreators.Add(creator.category, new Dictionary<string, ElementCreator>());
            if (!actionCreators[creator.category].ContainsKey(creator.name))
                actionCreators[creator.category].Add(creator.name, creator);
        }

        public static void RegisterConditionCreator(ElementCreator creator)
        {
            // Same first-wins rule as for actions.
            if (!conditionCreators.ContainsKey(creator.category))
                conditionCreators.Add(creator.category, new Dictionary<string, ElementCreator>());
            if (!conditionCreators[creator.category].ContainsKey(creator.name))
                conditionCreators[creator.category].Add(creator.name, creator);
        }

        public static void RegisterEventCreator(ElementCreator creator)
        {
            // Same first-wins rule as for actions.
            if (!eventCreators.ContainsKey(creator.category))
                eventCreators.Add(creator.category, new Dictionary<string, ElementCreator>());
            if (!eventCreators[creator.category].ContainsKey(creator.name))
                eventCreators[creator.category].Add(creator.name, creator);
        }

        public static IEnumerable<ElementCreator> allActionCreators()
        {
            // Yields lazily across all categories in dictionary order, not sorted; registering
            // while this is being enumerated makes the Dictionary throw.
            foreach (var creators in actionCreators.Values)
                foreach (var creator in creators.Values)
                    yield return creator;
        }
        public static IEnumerable<ElementCreator> allConditionCreators()
        {
            foreach (var creators in conditionCreators.Values)
                foreach (var creator in creators.Values)
                    yield return creator;
        }
        public static IEnumerable<ElementCreator> allEventCreators()
        {
            // Same lazy, unsorted enumeration as for actions.
            foreach (var creators in eventCreators.Values)
                foreach (var creator in creators.Values)
                    yield return creator;
        }
    }
}
