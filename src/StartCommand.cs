/*
 * Runs when StartSignal fires: initializes the sound manager and logs completion.
 */
using VelroVia;
using strange.extensions.command.impl;
using UnityEngine;

public class StartCommand : Command
{
    public override void Execute()
    {
        MonoSingleton<SoundMgr>.Instance.Init();
        Debug.Log("Strangeioc Initialized!");
    }
}
