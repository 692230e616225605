/*
 * Wires the injection context to signal-driven commands. The default command binder is swapped for
 * a signal binder, signals are mapped to commands, and Start dispatches StartSignal after the base
 * start has run.
 */
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using UnityEngine;

public class SweetContext : MVCSContext
{
    /// <summary>
    /// Instantiate a swp context
    /// </summary>
    public SweetContext(MonoBehaviour mono) : base(mono)
    {
    }

    public override IContext Start()
    {
        base.Start();
        StartSignal startSignal = injectionBinder.GetInstance<StartSignal>();
        startSignal.Dispatch();
        return this;
    }

    protected override void addCoreComponents()
    {
        base.addCoreComponents();
        injectionBinder.Unbind<ICommandBinder>();
        injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
    }

    protected override void mapBindings()
    {
        commandBinder.Bind<TranSceneSignal>().To<TranSceneCommand>();
        // Once drops the binding after its first run, so StartCommand executes only a single time.
        commandBinder.Bind<StartSignal>().To<StartCommand>().Once();
    }
}
