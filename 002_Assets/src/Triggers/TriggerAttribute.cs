/*
 * Attributes that mark methods, properties or fields as trigger elements, each giving a category,
 * a name and display text. InvokerCreator reads these values to key and describe the element it
 * builds.
 */
using System;

namespace Triggers
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class TriggerAttribute : Attribute
    {
        public readonly string category;
        public readonly string name;
        public readonly string text;
        
        public TriggerAttribute(string category, string name, string format)
        {
            this.category = category;
            this.name     = name;
            // The format argument is stored as the display text.
            this.text     = format;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EventAttribute : TriggerAttribute
    {
        /// <summary>
        /// Type given with the event field's declaration.
        /// </summary>
        public Type dataType;

        public EventAttribute(string category, string name, string format, Type dataType)
            : base(category, name, format)
        {
            this.dataType = dataType;
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class ActionAttribute : TriggerAttribute
    {
        public ActionAttribute(string category, string name, string format) : base(category, name, format)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class ConditionAttribute : TriggerAttribute
    {
        public ConditionAttribute(string category, string name, string format) : base(category, name, format)
        {
        }
    }

    /// <summary>
    /// Marker for fields; it holds no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInTriggerEditor : Attribute
    {
        public HideInTriggerEditor()
        {
        }
    }
}
