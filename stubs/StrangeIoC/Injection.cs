// Stand-in for StrangeIoC's injection binder (strange.extensions.injector): own code, the calls
// src/ makes (Bind<T>().To<U>().ToSingleton(), Unbind<T>, GetInstance<T>). A binding maps a key
// type to a concrete type (itself by default) or a value; ToSingleton keeps the first instance.
using System;
using System.Collections.Generic;

namespace strange.extensions.injector.api
{
    public interface IInjectionBinding
    {
        IInjectionBinding To<T>();
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToSingleton();
    }

    public interface IInjectionBinder
    {
        IInjectionBinding Bind<T>();
        void Unbind<T>();
        T GetInstance<T>();
        object GetInstance(Type key);
    }

    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message) { }
    }
}

namespace strange.extensions.injector.impl
{
    using strange.extensions.injector.api;

    public class InjectionBinding : IInjectionBinding
    {
        internal readonly Type m_key;
        internal Type m_concrete;
        internal object m_value;
        internal bool m_singleton;

        internal InjectionBinding(Type key)
        {
            m_key = key;
            m_concrete = key;
        }

        public IInjectionBinding To<T>()
        {
            m_concrete = typeof(T);
            return this;
        }

        public IInjectionBinding ToValue(object value)
        {
            m_value = value;
            m_singleton = true;
            return this;
        }

        public IInjectionBinding ToSingleton()
        {
            m_singleton = true;
            return this;
        }
    }

    public class InjectionBinder : IInjectionBinder
    {
        private readonly Dictionary<Type, InjectionBinding> m_bindings = new Dictionary<Type, InjectionBinding>();

        public IInjectionBinding Bind<T>() { return Bind(typeof(T)); }

        internal InjectionBinding Bind(Type key)
        {
            InjectionBinding b = new InjectionBinding(key);
            m_bindings[key] = b;
            return b;
        }

        internal bool IsBound(Type key) { return m_bindings.ContainsKey(key); }

        public void Unbind<T>() { m_bindings.Remove(typeof(T)); }

        public T GetInstance<T>() { return (T)GetInstance(typeof(T)); }

        public object GetInstance(Type key)
        {
            InjectionBinding b;
            if (!m_bindings.TryGetValue(key, out b))
                throw new InjectionException("No binding for " + key.FullName);
            if (b.m_value != null) return b.m_value;
            object instance = Create(b.m_concrete);
            if (b.m_singleton) b.m_value = instance;
            return instance;
        }

        /// <summary>Makes an instance and hands this binder to the objects that need it (binders, commands).</summary>
        internal object Create(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new InjectionException("Cannot make an instance of " + type.FullName);
            object o = Activator.CreateInstance(type, true);
            IBinderUser user = o as IBinderUser;
            if (user != null) user.SetInjectionBinder(this);
            return o;
        }
    }

    /// <summary>An object built by the binder that uses it in turn (the command binder).</summary>
    internal interface IBinderUser
    {
        void SetInjectionBinder(InjectionBinder binder);
    }
}
