/*
 * Command mapped to TranSceneSignal; its Execute does nothing.
 */
using strange.extensions.command.impl;
using UnityEngine;

public class TranSceneCommand : Command
{
    public override void Execute()
    {
    }
}
