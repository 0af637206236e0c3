using System.Collections.Generic;
using UnityEngine;

namespace plyBloxKit
{
    /// <summary>
    /// The base of a component that fires events of its own kind for the blox on its GameObject.
    /// The blox hands it the current state's events of that kind, and it stays enabled only while
    /// it has some.
    /// </summary>
    public class plyEventHandler : MonoBehaviour
    {
        protected List<plyEvent> events = new List<plyEvent>(0);

        public virtual void AddEvent(plyEvent e)
        {
            events.Add(e);
        }

        /// <summary>
        /// The blox left its state, so the events of that state are dropped.
        /// </summary>
        public virtual void StateChanged()
        {
            events = new List<plyEvent>(0);
        }

        public virtual void CheckEvents()
        {
            enabled = events.Count > 0;
        }
    }
}
