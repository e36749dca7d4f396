/*
 * Binds a trigger element to a reflected method or property and calls it with arguments resolved
 * from a descriptor's entries. MemberInfo cannot be serialized, so OnBeforeSerialize stores the
 * declaring type's assembly-qualified name and the member name, and OnAfterDeserialize looks the
 * member up again. The descriptor is not serialized either, so the owning element must reassign it
 * after loading, before Initialize or Invoke runs. Initialize reads the member's TriggerAttribute
 * text and builds the entries that Invoke later resolves in order.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public class Invoker : ISerializationCallbackReceiver
    {
        [NonSerialized]
        public MemberInfo memberInfo;

        [SerializeField]
        private string _memberName;

        [SerializeField]
        private string _typeName;

        [NonSerialized]
        public Descriptor descriptor;
        
        public Invoker(MemberInfo info, Descriptor descriptor)
        {
            this.memberInfo = info;
            this.descriptor = descriptor;
        }

        /// <summary>
        /// Shares the other invoker's member but reads arguments from the given descriptor. This is
        /// how copied elements get their own entries.
        /// </summary>
        public Invoker(Invoker other, Descriptor descriptor)
        {
            this.memberInfo = other.memberInfo;
            this.descriptor = descriptor;
        }

        private void FindMemberUsingString(string typeName, string memberName)
        {
            // When no names are stored, the member stays null, and Invoke then throws its
            // invalid-member exception.
            if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(memberName))
                return;

            Type type = Type.GetType(typeName);

            if (type == null)
                throw new Exception("Type " + typeName + " doesn't exist.");

            var members = type.GetMember(memberName);
            // GetMember returns every overload with this name. The first one carrying
            // TriggerAttribute is chosen, otherwise the first match, so among several attributed
            // overloads only the first is ever bound.
            this.memberInfo = members.FirstOrDefault(m => Attribute.IsDefined(m, typeof(TriggerAttribute)))
                ?? members.FirstOrDefault();

            if (this.memberInfo == null)
                throw new Exception("Member " + memberName + " not found on type " + typeName);
        }

        public void Initialize(Trigger trigger)
        {
            if (this.memberInfo == null)
                return;

            var info = 
                Attribute.GetCustomAttribute(this.memberInfo, typeof(TriggerAttribute)) as TriggerAttribute;

            if (info == null)
                throw new Exception(this.memberInfo + " is missing TriggerAttribute.");

            this.descriptor.text = info.text;

            TriggerUtils.BuildEntries(this.memberInfo, this.descriptor, trigger);
        }

        public object Invoke()
        {
            if (this.memberInfo is MethodInfo)
            {
                var info = this.memberInfo as MethodInfo;
                // Arguments follow entry order, so the entries must match the method's parameters
                // in count and order, or MethodInfo.Invoke throws.
                var args = new object[this.descriptor.entries.Count];

                object context = null;

                for (int i = 0; i < this.descriptor.entries.Count; i++)
                {
                    Entry entry = this.descriptor.entries[i];
                    var ret = entry.Resolve();
                    args[i] = ret;
                }

                var ctxEntry = this.descriptor.context;

                if(ctxEntry != null)
                    context = ctxEntry.Resolve();

                // Static methods accept a null context; instance methods need the context entry to
                // resolve to an object.
                if (!info.IsStatic && context == null)
                    throw new Exception("Member method is missing context!");

                return info.Invoke(context, args);
            }
            else if (this.memberInfo is PropertyInfo)
            {
                var info = this.memberInfo as PropertyInfo;
                var ctxEntry = this.descriptor.context;

                // Without a context entry the property is read as static. Properties are only ever
                // read here, never set.
                if (ctxEntry == null)
                    return info.GetValue(null, null);

                var context = ctxEntry.Resolve();

                return info.GetValue(context, null);
            }

            // Fields and a null member end up here.
            throw new Exception("Trying to invoke invalid member.");
        }

        public Type GetReturnType()
        {
            if (this.memberInfo is PropertyInfo)
                return (this.memberInfo as PropertyInfo).PropertyType;
            else
                return (this.memberInfo as MethodInfo).ReturnType;
        }

        public void OnAfterDeserialize()
        {
            FindMemberUsingString(this._typeName, this._memberName);
        }

        public void OnBeforeSerialize()
        {
            if (this.memberInfo != null)
            {
                this._memberName = this.memberInfo.Name;
                this._typeName = this.memberInfo.DeclaringType.AssemblyQualifiedName;
            }
        }
    }
}
