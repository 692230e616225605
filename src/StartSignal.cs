/*
 * Parameterless signal dispatched at context start to trigger StartCommand.
 */
using strange.extensions.signal.impl;
using UnityEngine;

public class StartSignal : Signal
{

}
