// Stand-in for StrangeIoC's signals (strange.extensions.signal.impl.Signal): own code. Dispatch
// calls the listeners in the order they were added; the command binder listens to bound signals.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    public class Signal
    {
        private readonly List<Action> m_listeners = new List<Action>();

        public void AddListener(Action callback)
        {
            if (!m_listeners.Contains(callback)) m_listeners.Add(callback);
        }

        public void Dispatch()
        {
            foreach (Action a in m_listeners.ToArray()) a();
        }
    }
}
