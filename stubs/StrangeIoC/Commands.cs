// Stand-in for StrangeIoC's commands (strange.extensions.command): own code. A command binder maps
// a signal type to command types; dispatching the signal makes each command and calls Execute.
// Once() drops the binding after its first run. The signal itself is bound in the injection
// binder as a singleton, so GetInstance of it gives the instance that triggers the commands.
using System;
using System.Collections.Generic;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.api
{
    public interface ICommand
    {
        void Execute();
    }

    public interface ICommandBinding
    {
        ICommandBinding To<T>();
        ICommandBinding Once();
    }

    public interface ICommandBinder
    {
        ICommandBinding Bind<T>();
        void Unbind<T>();
    }
}

namespace strange.extensions.command.impl
{
    using strange.extensions.command.api;

    public class Command : ICommand
    {
        public virtual void Execute() { }
    }

    public class CommandBinding : ICommandBinding
    {
        internal readonly Type m_key;
        internal readonly List<Type> m_commands = new List<Type>();
        internal bool m_once;

        internal CommandBinding(Type key) { m_key = key; }

        public ICommandBinding To<T>()
        {
            m_commands.Add(typeof(T));
            return this;
        }

        public ICommandBinding Once()
        {
            m_once = true;
            return this;
        }
    }

    /// <summary>Binds keys to commands; Trigger runs them. The signal binder below wires signals to it.</summary>
    public class CommandBinder : ICommandBinder, IBinderUser
    {
        protected InjectionBinder m_injectionBinder;
        protected readonly Dictionary<Type, CommandBinding> m_bindings = new Dictionary<Type, CommandBinding>();

        void IBinderUser.SetInjectionBinder(InjectionBinder binder) { m_injectionBinder = binder; }

        public virtual ICommandBinding Bind<T>()
        {
            CommandBinding b;
            if (!m_bindings.TryGetValue(typeof(T), out b))
            {
                b = new CommandBinding(typeof(T));
                m_bindings[typeof(T)] = b;
            }
            return b;
        }

        public virtual void Unbind<T>() { m_bindings.Remove(typeof(T)); }

        /// <summary>Runs the commands bound to the key, in binding order.</summary>
        public void Trigger(Type key)
        {
            CommandBinding b;
            if (!m_bindings.TryGetValue(key, out b)) return;
            if (b.m_once) m_bindings.Remove(key);
            foreach (Type t in b.m_commands.ToArray())
            {
                ICommand c = (ICommand)(m_injectionBinder != null ? m_injectionBinder.Create(t) : Activator.CreateInstance(t, true));
                c.Execute();
            }
        }
    }

    public class SignalCommandBinder : CommandBinder
    {
        private readonly HashSet<Signal> m_wired = new HashSet<Signal>();

        public override ICommandBinding Bind<T>()
        {
            ICommandBinding b = base.Bind<T>();
            if (typeof(Signal).IsAssignableFrom(typeof(T)) && m_injectionBinder != null)
            {
                if (!m_injectionBinder.IsBound(typeof(T))) m_injectionBinder.Bind(typeof(T)).ToSingleton();
                Signal s = (Signal)m_injectionBinder.GetInstance(typeof(T));
                if (m_wired.Add(s)) s.AddListener(() => Trigger(typeof(T)));
            }
            return b;
        }
    }
}
