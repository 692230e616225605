/*
 * Loads scenes by name and records the requested name in CurrentScene before the load starts. For
 * scenes packed in an asset bundle, the synchronous path loads that bundle through ABMgr first so
 * the scene can be found by name. The async bundle variant only records the name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VelroVia
{
    public class SceneMgr : MonoSingleton<SceneMgr>
    {
        /// <summary>
        /// 当前场景名
        /// </summary>
        public string CurrentScene { get; private set; }

        /// <summary>
        /// 加载设置的场景
        /// </summary>
        public void LoadSettingScene(string sceneName)
        {
            CurrentScene = sceneName;
            SceneManager.LoadScene(sceneName);
        }

        /// <summary>
        /// 加载设置的场景
        /// </summary>
        public AsyncOperation LoadSettingSceneAsync(string sceneName)
        {
            CurrentScene = sceneName;
            // CurrentScene already names the target while the returned operation is still loading.
            return SceneManager.LoadSceneAsync(sceneName);
        }

        /// <summary>
        /// 加载ab 中的场景
        /// </summary>
        public void LoadABSceneSync(string abName)
        {
            CurrentScene = abName;
            // The bundle must be loaded before LoadScene, or a scene kept only in the bundle
            // cannot be found by name.
            ABMgr.Instance.LoadBundleSync(abName);
            SceneManager.LoadScene(abName);
        }

        /// <summary>
        /// 加载ab 中的场景
        /// </summary>
        public void LoadABSceneAsync(string abName)
        {
            // Only the name is recorded, and nothing is loaded.
            CurrentScene = abName;
        }
    }
}
