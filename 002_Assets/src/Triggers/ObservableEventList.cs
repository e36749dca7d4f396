/*
 * Fixes the element type of ObservableList to Event and adds no behavior of its own.
 */
using System;

namespace Triggers
{
    [Serializable]
    public class ObservableEventList : ObservableList<Event>
    {
        public ObservableEventList()
        {

        }
    }
}
