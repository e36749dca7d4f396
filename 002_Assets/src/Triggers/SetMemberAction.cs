/*
 * Action that assigns a value to a named field or property of an object at run time. It uses
 * object, property-name and value entries, which Initialize creates in that order.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Triggers
{
    public class SetMemberAction : Action
    {
        public Entry objectEntry { get { return this.descriptor.entries[0]; } }
        public Entry memberEntry { get { return this.descriptor.entries[1]; } }
        public Entry valueEntry { get { return this.descriptor.entries[2]; } }

        public override void Initialize(Trigger trigger, Element parent = null)
        {
            base.Initialize(trigger, parent);

            this.CreateEntries();
        }

        public override void Run()
        {
            object objectValue = this.objectEntry.Resolve();
            Type objectType = objectValue.GetType();
            // The member name is taken from the entry's stored value without resolving it, so it
            // is always the literal text held by the entry.
            string member = this.memberEntry.value as string;

            // Lookup uses the object's runtime type and GetMember's default public binding, so
            // non-public members are not found. A null object has already failed on GetType.
            var members = objectType.GetMember(member);

            if(members.Length == 0)
                throw new Exception("Could not find member " + member);

            // Only the first match is used. If it is a method or another kind of member, neither
            // branch below applies and Run changes nothing.
            var info = members.First();

            // No conversion is done, so the resolved value must already be assignable to the
            // member's type. The value entry starts as int 0.
            object value = this.valueEntry.Resolve();

            if(info is FieldInfo)
                (info as FieldInfo).SetValue(objectValue, value);

            if (info is PropertyInfo)
                (info as PropertyInfo).SetValue(objectValue, value, null);
        }

        private void CreateEntries()
        {
            this.descriptor.entries.Clear();

            Entry prop = new Entry(this.trigger);
            prop.dataType = typeof(object);
            prop.name = "object";
            prop.type = EntryType.Value;
            this.descriptor.entries.Add(prop);

            Entry member = new Entry(this.trigger);
            member.dataType = typeof(string);
            member.name = "property";
            member.type = EntryType.Value;
            this.descriptor.entries.Add(member);
            
            Entry value = new Entry(this.trigger);
            value.dataType = typeof(int);
            value.value = 0;
            value.name = "value";
            value.type = EntryType.Value;
            this.descriptor.entries.Add(value);
        }

    }
}
