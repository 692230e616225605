using DigitalRuby.SoundManagerNamespace;
using strange.extensions.command.impl;
using UnityEngine;

public class StartCommand : Command
{
    public override void Execute()
    {
        AudioManager.Instance.Init();
        Debug.Log("Strangeioc Initialized!");
    }
}
