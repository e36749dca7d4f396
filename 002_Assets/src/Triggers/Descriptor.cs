/*
 * Describes an element by its display text, its named entries and an optional context entry. It
 * can look entries up by name or copy itself for another trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Object = System.Object;

namespace Triggers
{
    [Serializable]
    public class Descriptor
    {
        public Entry GetEntry(string name)
        {
            // Returns the first entry whose name matches, or null when none does.
            foreach (var entry in entries)
                if (entry.name == name) return entry;
            return null;
        }

        public Descriptor DeepCopy(Trigger trigger)
        {
            var copy = new Descriptor();
            copy.text = text.Text;
            if(context != null && context.trigger != null)
            copy.context = context.DeepCopy(trigger);
            copy.entries = new List<Entry>(entries.Count);
            // Null entries and entries without a trigger are left out of the copy.
            foreach (Entry entry in entries)
            {
                if (entry != null && entry.trigger != null)
                {
                    var temp = entry.DeepCopy(trigger);
					copy.entries.Add(temp);
                }
            }
            return copy;
        }

        public Entry context = null;
        public List<Entry> entries = new List<Entry>();
        public FormattedText text = new FormattedText("");
    }
}
