/*
 * Static registry of JoystickUI instances keyed by their Key, so other code can find a joystick by
 * name.
 */
using System.Collections.Generic;

public static class JoystickMgr
{
    public static Dictionary<string, JoystickUI> JoystickDict = new Dictionary<string, JoystickUI>();

    public static void Register(JoystickUI joystick)
    {
        // The first joystick with a given key is kept. Later ones with the same key are ignored
        // until it is removed.
        if (!JoystickMgr.JoystickDict.ContainsKey(joystick.Key))
        {
            JoystickMgr.JoystickDict.Add(joystick.Key, joystick);
        }
    }

    public static void UnRegister(JoystickUI joystick)
    {
        // Removal goes by key alone, so it also removes another joystick registered under the same
        // key.
        if (JoystickMgr.JoystickDict.ContainsKey(joystick.Key))
        {
            JoystickMgr.JoystickDict.Remove(joystick.Key);
        }
    }
}
