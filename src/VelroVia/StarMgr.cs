/*
 * Tracks the selected star and loads it. OnInit fills StarIndex by pairing each StarType in
 * SelectStarPanel2.StarArrange with its array position. LoadStar then replaces CurrentStar: it
 * disposes the old one, loads the scene named after the new type, and initializes that scene's
 * BaseStar.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace VelroVia
{

    /// <summary>
    /// 当前选择的星球
    /// </summary>
    public class StarMgr : MonoSingleton<StarMgr>
    {
        public static StarType CurrentStarType = StarType.Def;
        public StarMgr() : base()
        {

        }
        public BaseStar CurrentStar { get; private set; }
        public DifficultyType Difficulty { get; set; }

        public override void OnInit()
        {
            // Clearing first keeps repeated OnInit calls from adding the same pairs twice.
            StarIndex.Clear();
            for (int i = 0; i < SelectStarPanel2.StarArrange.Length; i++)
            {
                StarIndex.Add(SelectStarPanel2.StarArrange[i], i);
            }


        }
        public Dictionary<StarType, BaseStar> SuspendStar = new Dictionary<StarType, BaseStar>();
        public DoubleMap<StarType, int> StarIndex = new DoubleMap<StarType, int>();


        public void LoadStar(StarType star)
        {
          
            // Set before any check, so this static holds the requested type even when the load is
            // skipped or fails.
            CurrentStarType = star;
            if (CurrentStar != null)
            {
                CurrentStar.OnDispose();
                CurrentStar = null;
            }
            // Def only unloads, leaving CurrentStar null.
            if (star == StarType.Def)
            {
                return;
            }
            string resName = "Star_" + star;
            //加载新场景
            CurrentStar = LoadMgr.Instance.LoadStarScenes(resName).GetComponent<BaseStar>();
            // A scene without a BaseStar component is logged and leaves CurrentStar null.
            if (CurrentStar == null)
            {
                LogDebug.LogErrorFormat("加载星球： {0} 失败！", star.ToString());
                return;
            }

            CurrentStar.Init(star); 
        }


    }
}
