/*
 * Gives each MonoBehaviour subclass one shared instance. On first access during play, the instance
 * is found in the scene or created on a new persistent GameObject.
 */
using UnityEngine;

namespace VelroVia
{
    [DisallowMultipleComponent]
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get{
                // Unity's overloaded == makes a destroyed instance compare equal to null, so it is
                // looked up or created again. Outside play mode nothing is searched or created,
                // and null is returned.
                if (instance == null)
                {
                    if (Application.isPlaying)
                    {
                        instance = FindObjectOfType(typeof(T)) as T;
                        if (instance == null)
                        {
                            // "new T()" does not work, only gameObject.AddComponent(typeof (T)) can call constructor of T
                            instance = new GameObject("_" + typeof(T).Name).AddComponent<T>();
                            DontDestroyOnLoad(instance.gameObject);
                            if (instance != null)
                            {
                                // OnInit runs only for instances created here, not for one found
                                // in the scene.
                                instance.OnInit();
                            }
                        }
                        if (instance == null)
                        {
                            Debug.LogError("Failed to create instance of " + typeof(T).FullName + ".");
                        }
                    }
                }
                return instance;

            }
        }

        public static bool HasInstance
        {
            get
            {
                // Checks without creating, unlike Instance.
                return instance != null;
            }
        }

        #region Instance support

        private void OnApplicationQuit()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        public virtual void DisposeInstance()
        {
            if (instance != null)
            {
                Destroy(instance.gameObject);
            }

            // Cleared even when no instance exists, so the next Instance access finds or creates a
            // fresh one.
            instance = null;
        }

        //单例初始化操作用这个函数
        public virtual void OnInit()
        {

        }

        #endregion
    }

}
