// Stand-in for StrangeIoC's context (strange.extensions.context): own code. An MVCSContext made
// with its view starts at once, as the package's automatic start does: addCoreComponents (the
// injection binder binds itself and the command binder), then Start: the command binder is
// fetched from the injection binder and mapBindings runs. ContextView is the
// MonoBehaviour that holds the context.
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using UnityEngine;

namespace strange.extensions.context.api
{
    public interface IContext
    {
        IContext Start();
    }
}

namespace strange.extensions.context.impl
{
    using strange.extensions.context.api;

    public class ContextView : MonoBehaviour
    {
        public IContext context { get; set; }
    }

    public class Context : IContext
    {
        protected object m_contextView;

        public Context(object view)
        {
            m_contextView = view;
            addCoreComponents();
            Start();
        }

        public virtual IContext Start()
        {
            instantiateCoreComponents();
            mapBindings();
            return this;
        }

        protected virtual void addCoreComponents() { }
        protected virtual void instantiateCoreComponents() { }
        protected virtual void mapBindings() { }
    }

    public class MVCSContext : Context
    {
        private IInjectionBinder m_injectionBinder;

        public MVCSContext(MonoBehaviour view) : base(view) { }

        public IInjectionBinder injectionBinder
        {
            get
            {
                if (m_injectionBinder == null) m_injectionBinder = new InjectionBinder();
                return m_injectionBinder;
            }
            set { m_injectionBinder = value; }
        }

        public ICommandBinder commandBinder { get; set; }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder);
            injectionBinder.Bind<ICommandBinder>().To<CommandBinder>().ToSingleton();
        }

        protected override void instantiateCoreComponents()
        {
            base.instantiateCoreComponents();
            commandBinder = injectionBinder.GetInstance<ICommandBinder>();
        }
    }
}
