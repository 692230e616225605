/*
 * An empty singleton component with no members of its own.
 */
using UnityEngine;

namespace VelroVia
{
    public class SdkMgr : MonoSingleton<SdkMgr>
    {
        
    }
}
