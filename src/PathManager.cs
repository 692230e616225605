/*
 * Builds file paths from a prefix, a changeable middle and a suffix; the shared FindPathMap entry
 * points at JSON files under the project's Resources folder.
 */
using UnityEngine;

    public class PathManager
    {
        /// <summary>
        /// Application.dataPath is read once, when PathManager is first used. PathMiddle is public,
        /// so changing it alters the paths seen by every caller.
        /// </summary>
        public static PathName FindPathMap = new PathName(Application.dataPath+ "/_MyAssets/Resources/FindPathMap/"
                                                             , "Star*Map#"
                                                             , ".json");
    }

    public class PathName
    {
        public PathName (string pathPrefix, string pathMiddle, string pathPostfix)
        {
            PathPrefix = pathPrefix;
            PathMiddle = pathMiddle;
            PathPostfix = pathPostfix;
        }
        public string PathPrefix { get; private set; }
        public string PathMiddle { get; set; }
        public string PathPostfix { get; private set; }

        public string PathFull { get { return PathPrefix + PathMiddle + PathPostfix; } }

        public string GetFullPath()
        {
            return PathFull;
        }
        public string GetFullPath(string pathMiddle)
        {
            return PathPrefix + pathMiddle + PathPostfix;
        }
        /// <summary>
        /// The id goes after the middle, so id 3 with FindPathMap yields
        /// .../FindPathMap/Star*Map#3.json.
        /// </summary>
        public string GetFullPath(int id)
        {
            return PathPrefix + PathMiddle + id + PathPostfix;
        }
    }
