/*
 * Builds trigger elements on demand, and each creator carries the category and name that key it in
 * the factory, plus descriptor text. The generic creator makes a plain element and applies that
 * text. The invoker creator reads those values from a TriggerAttribute on a member and attaches an
 * Invoker over that member.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Triggers
{
    public abstract class ElementCreator
    {
        public string category { get; protected set; }
        public string name { get; protected set; }
        public string text { get; protected set; }

        public abstract Element Create(Trigger trigger, Element parent = null);
    }

    public class ElementCreator<T> : ElementCreator where T : Element, new()
    {
        public ElementCreator(string category, string name, string text)
        {
            this.category = category;
            this.name = name;
            this.text = text;
        }

        public override Element Create(Trigger trigger, Element parent = null)
        {
            // Unity runs OnEnable during CreateInstance, so the descriptor already exists when its
            // text is set below.
            var element = ScriptableObject.CreateInstance<T>();
            element.Initialize(trigger, parent);
            element.category = category;
            element.name = name;
            element.descriptor.text = text;
            return element;
        }
    }

    public class InvokerCreator<T> : ElementCreator where T : Element, IInvokerElement
    {
        public readonly MemberInfo member;

        public InvokerCreator(MemberInfo info)
        {
            this.member = info;
            // The member must carry a TriggerAttribute or a subclass of it; without one the result
            // is null.
            var ta = (TriggerAttribute) Attribute.GetCustomAttribute(member, typeof (TriggerAttribute));
            category = ta.category;
            name     = ta.name;
            text     = ta.text;
        }

        public override Element Create(Trigger trigger, Element parent = null)
        {
            var element = ScriptableObject.CreateInstance<T>();
            element.Initialize(trigger, parent);
            element.invoker = new Invoker(member, element.descriptor);
            element.invoker.Initialize(trigger);
            element.name = name;
            element.category = category;
            return element;
        }
    }
}
