// Replacement for StrangeIoC's signals (strange.extensions.signal.impl): listeners added, removed and
// called on Dispatch, in the order they were added. The other StrangeIoC namespaces are only imported by
// the game, so each holds one empty marker type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace strange.extensions.signal.impl
{
    public abstract class BaseSignal<TDelegate> where TDelegate : class
    {
        private readonly List<TDelegate> listeners = new List<TDelegate>();

        public void AddListener(TDelegate callback) { if (!listeners.Contains(callback)) listeners.Add(callback); }
        public void RemoveListener(TDelegate callback) { listeners.Remove(callback); }
        public void RemoveListenerAll() { listeners.Clear(); }
        protected IEnumerable<TDelegate> Listeners { get { return listeners.ToList(); } }
    }

    public class Signal : BaseSignal<Action>
    {
        public void Dispatch() { foreach (var l in Listeners) l(); }
    }

    public class Signal<T> : BaseSignal<Action<T>>
    {
        public void Dispatch(T a) { foreach (var l in Listeners) l(a); }
    }

    public class Signal<T1, T2> : BaseSignal<Action<T1, T2>>
    {
        public void Dispatch(T1 a, T2 b) { foreach (var l in Listeners) l(a, b); }
    }

    public class Signal<T1, T2, T3> : BaseSignal<Action<T1, T2, T3>>
    {
        public void Dispatch(T1 a, T2 b, T3 c) { foreach (var l in Listeners) l(a, b, c); }
    }
}

namespace strange.inject { internal class Marker { } }
namespace strange.extensions.context.api { internal class Marker { } }
namespace strange.extensions.mediation.api { internal class Marker { } }
namespace strange.extensions.mediation.impl { internal class Marker { } }
namespace strange.extensions.command.api { internal class Marker { } }
namespace strange.extensions.command.impl { internal class Marker { } }
namespace strange.extensions.implicitBind { internal class Marker { } }
