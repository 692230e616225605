/*
 * Static helpers shared across the game: extension methods that load sprites by atlas@name keys
 * through LoadMgr and fit Image sizes to them, load Spine skeleton data and skins while retaining
 * their asset bundles, and build 2D colliders from JSON collision data. Spine loads on
 * SkeletonGraphic go through SkeletonGraphicReferencesMgr, which keeps one holder GameObject per
 * graphic as the owner of the bundle retain. The file also holds dictionary and list add/remove
 * helpers that fire callbacks only on change, and a string format for talent arrays. It also has
 * random and angle helpers, MD5 and DES string helpers, a use counter and 2D segment geometry.
 */
using VelroVia;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Tools
{
    #region UI组件和图片加载
    /// <summary>
    /// 按能加载出的图片大小指定控件大小（只用在代码里，UI里不要拉伸大小，可能会出错）,参数填入宽度还是高度
    /// </summary>
    /// <param name="img"></param>
    public static void ClampImgSize(this UnityEngine.UI.Image img, string axis = "y")
    {
        // Keeps the size along the given axis and derives the other side from the sprite's aspect
        // ratio. A 200x100 sprite in a 100x100 rect becomes 200x100 for "y" and 100x50 for "x".
        // The axis check ignores case, and any other value leaves both sides zero.
        Vector2 imgSize = img.sprite.rect.size;
        Vector2 newImgSize = Vector2.zero;
        if (axis.ToLower() == "x")
        {
            newImgSize.x = img.rectTransform.sizeDelta.x;
            newImgSize.y = newImgSize.x * imgSize.y / imgSize.x;
        }
        else if (axis.ToLower() == "y")
        {
            newImgSize.y = img.rectTransform.sizeDelta.y;
            newImgSize.x = imgSize.x * newImgSize.y / imgSize.y;
        }
        img.rectTransform.sizeDelta = newImgSize;
    }
    /// <summary>
    /// 跟<br/>
    /// public static void ClampImgSize(this UnityEngine.UI.Image img, string axis = "y")
    /// </summary>
    /// <param name="img"></param>
    public static void ClampImgScale(this UnityEngine.UI.Image img, string axis = "y")
    {
        // Computes the same fitted size as ClampImgSize but leaves sizeDelta alone and writes the
        // ratio to the current size into localScale. A 200x100 sprite in a 100x100 rect with axis
        // "y" gives scale (2, 1).
        Vector2 imgSize = img.sprite.rect.size;
        Vector2 newImgSize = Vector2.zero;
        if (axis.ToLower() == "x")
        {
            newImgSize.x = img.rectTransform.sizeDelta.x;
            newImgSize.y = newImgSize.x * imgSize.y / imgSize.x;
        }
        else if (axis.ToLower() == "y")
        {
            newImgSize.y = img.rectTransform.sizeDelta.y;
            newImgSize.x = imgSize.x * newImgSize.y / imgSize.y;
        }
        newImgSize.x = newImgSize.x / img.rectTransform.sizeDelta.x;
        newImgSize.y = newImgSize.y / img.rectTransform.sizeDelta.y;
        img.rectTransform.localScale = newImgSize;
    }

    /// <summary>
    /// 加载糖果图片
    /// </summary>
    /// <param name="img"></param>
    /// <param name="id"></param>
    public static void LoadCandySprite(this UnityEngine.UI.Image img, int id)
    {
        img.sprite = LoadMgr.Instance.LoadUISpriteSync("alt_candy@" + id + ".png");
    }
    /// <summary>
    /// 加载糖果图片
    /// </summary>
    /// <param name="sr"></param>
    /// <param name="id"></param>
    public static void LoadCandySprite(this SpriteRenderer sr, int id)
    {
        sr.sprite = LoadMgr.Instance.LoadUISpriteSync("alt_candy@" + id + ".png");
    }
    /// <summary>
    /// 加载角色图片
    /// </summary>
    /// <param name="img"></param>
    /// <param name="id"></param>
    public static void LoadRoleSprite(this UnityEngine.UI.Image img, int id, bool clampImgSize = true)
    {
        // By default the image is fitted to the sprite's proportions, keeping its current height.
        img.sprite = LoadMgr.Instance.LoadUISpriteSync("alt_role@" + id + ".png");
        if (clampImgSize)
            img.ClampImgSize();
    }
    /// <summary>
    /// 加载UI图片
    /// </summary>
    /// <param name="spriteName"></param>
    /// <returns></returns>
    public static Sprite LoadUiSprite(string spriteName)
    {
		// Outside play mode, such as in the editor, nothing is loaded and null is returned.
		if (!Application.isPlaying)
			return null;
        return LoadMgr.Instance.LoadUISpriteSync("alt_ui_0.8@" + spriteName + ".png");
    }
    /// <summary>
    /// 加载背景星星
    /// </summary>
    /// <param name="img"></param>
    /// <param name="starType"></param>
    public static void LoadStarSprite(this Image img, StarType starType)
    {
        // The star atlas is keyed by the StarType's integer value, and the image is fitted to the
        // sprite's height.
        img.sprite = LoadMgr.Instance.LoadUISpriteSync("alt_star@" + ((int)starType) + ".png");
        img.ClampImgSize();
    }
    /// <summary>
    /// 加载天赋图片 
    /// </summary>
    /// <param name="img"></param>
    /// <param name="type"></param>
    public static void LoadTalentSprite(this Image img, TalentType type, bool clampImgSize = true)
    {
        // The sprite name is Talent_ followed by the enum member's name. If the load throws, the
        // assignment is skipped and the image keeps its old sprite; the exception is logged, not
        // rethrown.
        string framePath = "alt_ui_0.8@Talent_{0}.png";
        try
        {
            img.sprite = LoadMgr.Instance.LoadUISpriteSync(string.Format(framePath, type.ToString()));
            if (clampImgSize)
                img.ClampImgSize();
        }
        catch (Exception)
        {
            LogDebug.LogError("加载天赋图片失败");
            return;
        }
    }

    /// <summary>
    /// 加载天赋图片 
    /// </summary>
    /// <param name="type"></param>
    public static Sprite LoadTalentSprite(TalentType type)
    {
        // Uses the same name rule as the Image overload, but only returns the sprite, assigning
        // and resizing nothing.
        string result;
        string framePath = "alt_ui_0.8@Talent_{0}.png";
        result = string.Format(framePath, type.ToString());
        return LoadMgr.Instance.LoadUISpriteSync(result);

    }
    /// <summary>
    /// 加载炸弹图片 
    /// </summary>
    /// <param name="img"></param>
    /// <param name="type"></param>
    public static void LoadBombSprite(this Image img, BombType type, bool clampImgSize = true)
    {
        // The sprite name is bomb_ followed by the BombType member name.
        string framePath = "alt_ui_0.8@bomb_{0}.png";
        img.sprite = LoadMgr.Instance.LoadUISpriteSync(string.Format(framePath, type.ToString()));
        // The thrower's first enable starts the bombs before the hero has a role (bomb 0, no icon).
        if (clampImgSize && img.sprite != null)
            img.ClampImgSize();
    }
    /// <summary>
    /// 加载炸弹图片 
    /// </summary>
    /// <param name="type"></param>
    public static Sprite LoadBombSprite(BombType type)
    {
        string framePath = "alt_ui_0.8@bomb_{0}.png";
        return LoadMgr.Instance.LoadUISpriteSync(string.Format(framePath, type.ToString()));
    }
    /// <summary>
    /// 加载金钱界面并挂到指定界面下
    /// </summary>
    /// <param name="view"></param>
    /// <returns></returns>
    public static GameObject LoadMoneyUI(this BaseView view)
    {
        // The Money prefab is parented with worldPositionStays false, so it keeps its prefab-local
        // layout under the view rather than its world position.
        GameObject moneyUi = LoadMgr.Instance.LoadUiGameObject("Money");
        moneyUi.transform.SetParent(view.transform, false);
        return moneyUi;
    }
    /// <summary>
    /// 加载等级图片
    /// </summary>
    /// <param name="lvs"></param>
    /// <param name="lv"></param>
    public static void LoadLvSprite(Image[] lvs, int lv)
    {
        // Null or empty arrays and levels below 1 leave every image untouched.
        if (lvs == null || lvs.Length == 0 || lv <= 0)
        {
            return;
        }
        // Levels cycle through the slots. The number of shown icons is (lv-1) % slots + 1, and the
        // rank colour is (lv-1) / slots + 1. With 5 slots, level 5 shows five sign_rank_1 icons
        // and level 7 shows two sign_rank_2 icons.
        lv -= 1;
        int showCount = lvs.Length;
        int showStar = lv % showCount + 1;
        int color = lv / showCount + 1;
        for (int i = 0; i < lvs.Length; i++)
        {
            if (i < showStar)
            {
                lvs[i].gameObject.SetActive(true);
                lvs[i].sprite = LoadUiSprite("sign_rank_" + color);
                lvs[i].ClampImgSize();
            }
            else
            {
                lvs[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 给带有动效的按钮控件添加点击事件
    /// </summary>
    /// <param name="btn"></param>
    public static void AddAnimListener(this Button btn, Action listener, ButtonClickAnim.ButtonIdleAnimType idleClip, ButtonClickAnim.ButtonClickAnimType clickClip = ButtonClickAnim.ButtonClickAnimType.Normal, float deley = -1)
    {
        // The Selectable transition is switched off so the button's built-in tint or sprite swap
        // does not run alongside the click animation; one ButtonClickAnim per button is reused
        // across calls.
        btn.transition = Selectable.Transition.None;
        ButtonClickAnim anim = btn.GetComponent<ButtonClickAnim>();
        if (anim == null)
		{
            anim = btn.gameObject.AddComponent<ButtonClickAnim>();
        }
        anim.AddListener(listener, idleClip, clickClip, deley);
    }
    /// <summary>
    /// 根据talentData 生成TalentUi数组，
    /// </summary>
    /// <param name="talentDatas"></param>
    public static TalentUi[] LoadTalentUiFromDatas(TalentData[] talentDatas)
    {
        // Returns null, not an empty array, for null or empty input; each entry instantiates a
        // talentImg UI object, which is not parented here.
        TalentUi[] talents = null;
        if (talentDatas != null && talentDatas.Length > 0)
        {
            talents = new TalentUi[talentDatas.Length];
            for (int i = 0; i < talentDatas.Length; i++)
            {
                talents[i] = LoadMgr.Instance.LoadUiGameObject<TalentUi>("talentImg");
                talents[i].InitTalent(talentDatas[i]);
            }
        } 
        return talents;
    }

    /// <summary>
    /// 初始化UITalent数组，超出talentDatas数量后关闭
    /// </summary>
    /// <param name="talents"></param>
    /// <param name="talentDatas"></param>
    public static void InitTalentUiFromDatas(this TalentUi[] talents, TalentData[] talentDatas)
    {
        // Shows and fills the first talentDatas.Length slots and hides the rest; data beyond the
        // number of slots is ignored.
        for (int i = 0; i < talents.Length; i++)
        {
            if (i < talentDatas.Length)
            {
                talents[i].gameObject.SetActive(true);
                talents[i].InitTalent(talentDatas[i]);
            }
            else
                talents[i].gameObject.SetActive(false);
        }
    }
    #endregion


    #region 加载骨骼动画
    /// <summary>
    /// Both fields are shared by every skeleton load: bundleInfos is overwritten by each
    /// LoadSkeletonDataAsset call, and ReferencesParent is created once by whichever overload runs
    /// first and survives scene loads.
    /// </summary>
    private static BundleInfo bundleInfos;
    private static Transform ReferencesParent;
    /// <summary>
    /// 加载spine 皮肤通用方法
    /// </summary>
    public static void LoadAssetFormRoleInfo(this SkeletonRenderer skeleton, RoleInfo info)
    {
        if (ReferencesParent == null)
        {
            ReferencesParent = new GameObject("SkeletonDataAssetReferences").transform;
            UnityEngine.Object.DontDestroyOnLoad(ReferencesParent.gameObject);    //在整个场景中取消销毁容器
        }
        if (info == null)
        {
            LogDebug.Log("加载角色皮肤失败，传入角色信息为空！");
            return;
        }

        // A failed load logs and returns before Initialize, leaving the renderer with a null
        // asset; on success the bundle is retained with the skeleton's GameObject as owner.
        skeleton.skeletonDataAsset = LoadMgr.Instance.LoadSkeletonDataAsset(info.SkeletonDataAssetName, out bundleInfos);
        if (skeleton.skeletonDataAsset == null)
        {
            LogDebug.LogErrorFormat("加载角色皮肤失败，ab加载结果为空！传入角色ID： {0},SkeletonDataAssetName：{1}", info.ID, info.SkeletonDataAssetName);
            return;
        }
        if (bundleInfos != null)
            bundleInfos.Retain(skeleton.gameObject);

        // Initialize(true) rebuilds the skeleton from the new asset; Skeleton is only set up after
        // it, so the skin is applied afterwards.
        skeleton.Initialize(true);
        skeleton.Skeleton.SetSkin(info.Skin);

        //添加角色碰撞体
        if (skeleton.transform.parent != null)
            Singleton<RoleCollisionMgr>.Instance.InitFromInfo(skeleton.transform.parent);
    }
    /// <summary>
    /// 一种加载spine 皮肤方法
    /// </summary>
    /// <param name="skeleton"></param>
    /// <param name="info"></param>
    public static void LoadAssetFormRoleInfo(this SkeletonGraphic skeleton, RoleInfo info)
    {
        if (ReferencesParent == null)
        {
            ReferencesParent = new GameObject("SkeletonDataAssetReferences").transform;
            UnityEngine.Object.DontDestroyOnLoad(ReferencesParent.gameObject);    //在整个场景中取消销毁容器
        }
        if (info == null)
        {
            LogDebug.Log("更换角色皮肤失败，传入角色信息为空！");
            return;
        }


        // The retain goes through SkeletonGraphicReferencesMgr, which skips a null asset; the skin
        // name is set before Initialize so that initialization applies it.
        skeleton.skeletonDataAsset = LoadMgr.Instance.LoadSkeletonDataAsset(info.SkeletonDataAssetName, out bundleInfos);
        SkeletonGraphicReferencesMgr.AddOrUpdateGraphics(skeleton, bundleInfos);

        skeleton.initialSkinName = info.Skin;
        skeleton.Initialize(true);

        // Calls OnEnable on every script on the graphic's GameObject so they run their enable
        // logic against the new data; DontRequireReceiver avoids an error when none defines it.
        skeleton.SendMessage("OnEnable", SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// 加载spin 动画包
    /// </summary>
    /// <param name="skeleton"></param>
    /// <param name="skeletonDataAssetName"></param>
    /// <param name="skin"></param>
    public static void LoadAssetFormInfo(this SkeletonGraphic skeleton, string skeletonDataAssetName, string skin = "default")
    {
        // Only an exactly empty name is rejected; the skin falls back to "default" when none is
        // given.
        if (skeletonDataAssetName == string.Empty)
        {
            LogDebug.Log("传入加载信息为空！ skeletonDataAssetName");
            return;
        }
        skeleton.skeletonDataAsset = LoadMgr.Instance.LoadSkeletonDataAsset(skeletonDataAssetName, out bundleInfos);
        SkeletonGraphicReferencesMgr.AddOrUpdateGraphics(skeleton, bundleInfos);

        skeleton.initialSkinName = skin;
        skeleton.Initialize(true);

        skeleton.SendMessage("OnEnable", SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// 异步加载spin 动画包
    /// </summary>
    /// <param name="skeleton"></param>
    /// <param name="skeletonDataAssetName"></param>
    /// <param name="skin"></param>
    public static void LoadAssetFormInfoAsync(this SkeletonGraphic skeleton, string skeletonDataAssetName, Action handle, string skin = "default")
    {
        if (skeletonDataAssetName == string.Empty)
        {
            LogDebug.Log("传入加载信息为空！ skeletonDataAssetName");
            return;
        }
        // Everything after the load runs in the callback, so this method returns before the
        // skeleton changes. The bundle info comes from the callback, not the shared static field.
        // handle runs only after the skeleton is initialized and re-enabled.
        LoadMgr.Instance.LoadSkeletonDataAssetAsync(skeletonDataAssetName, (asset, info) =>
        {
            skeleton.skeletonDataAsset = asset;
            SkeletonGraphicReferencesMgr.AddOrUpdateGraphics(skeleton, info);

            skeleton.initialSkinName = skin;
            skeleton.Initialize(true);

            skeleton.SendMessage("OnEnable", SendMessageOptions.DontRequireReceiver);

            if (handle != null)
                handle();
        });
    }

    /// <summary>
    /// 游戏运行时，退出动态换从境时sharder的一种恢复手段
    /// </summary>
    /// <param name="Skeleton"></param>
    /// <returns></returns>
    private static IEnumerator ReSetShader(SkeletonRenderer Skeleton)
    {
        // Waits three frame ends, then uses Shader.Find with the shader's own name to rebind the
        // shared material to the shader of that name that is currently loaded.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        //设置渲染
        Material mt = Skeleton.GetComponent<MeshRenderer>().sharedMaterial;
        if (mt != null)
            mt.shader = Shader.Find(mt.shader.name);
    }
    /// <summary>
    /// 游戏运行时，退出动态换从境时sharder的一种恢复手段
    /// </summary>
    /// <param name="Skeleton"></param>
    /// <returns></returns>
    private static IEnumerator ReSetShader(SkeletonGraphic Skeleton)
    {
        // Disables the graphic across one frame end, then re-enables it and rebinds its material's
        // shader by name.
        Skeleton.enabled = false;
        yield return new WaitForEndOfFrame();
        Skeleton.enabled = true;
        Skeleton.material.shader = Shader.Find(Skeleton.material.shader.name);
    }

    #endregion
    #region 碰撞体
    /// <summary>
    /// Returns true only when the child SkeletonAnimation's asset name is listed in jsonObj.names;
    /// names, infos and otherInfos are matched by that same index.
    /// </summary>
    public static bool AddCollisionInfo(this Transform transform, CollisionInfoJson jsonObj)
    {

        SkeletonAnimation animation = transform.GetComponentInChildren<SkeletonAnimation>();
        if (animation == null)
        {
            LogDebug.Log("添加碰撞体时，SkeletonAnimation不存在");
            return false;
        }
        string skeletonDataAssetName = animation.skeletonDataAsset.name;
        if (jsonObj.names.Contains(skeletonDataAssetName))
        {
            int index = jsonObj.names.IndexOf(skeletonDataAssetName);
            // Walks down the first-child chain, one collider per list entry: entry 0 goes on this
            // transform, entry 1 on its first child, and so on. Once a leaf is reached, the
            // remaining entries land on that same leaf, each replacing the last.
            Transform tf = transform;
            for (int i = 0; i < jsonObj.infos[index].list.Count; i++)
            {
                AddCollision2D(tf.gameObject, jsonObj.infos[index].list[i]);
                if (tf.childCount > 0)
                    tf = tf.GetChild(0);
            }
            // The child named shade gets a colour chosen by the current star type, plus the scale
            // and position stored in otherInfos for this asset.
            SpriteRenderer sr = transform.FindChild<SpriteRenderer>("shade");
            switch (StarMgr.CurrentStarType)
            {
                case StarType.Fruit:
                    sr.color = new Color(0, 0, 0, 1);
                    break;
                case StarType.Colorful:
                    sr.color = new Color(30f / 255, 1f / 255, 7f / 255, 1);
                    break;
                case StarType.Cat:
                    sr.color = new Color(12f / 255, 0, 15f / 255, 1);
                    break;
                default:
                    sr.color = Color.black;
                    break;
            }
            sr.transform.localScale = jsonObj.otherInfos[index].shadeScale;
            sr.transform.localPosition = jsonObj.otherInfos[index].shadePos;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 添加碰撞体
    /// </summary>
    public static void AddCollision2D(GameObject go, CollisionInfo collisionInfo)
    {
        //删掉碰撞体
        var collider2Ds = go.GetComponentsInChildren<Collider2D>();
        // DestroyImmediate removes old colliders at once, including those on children, so the
        // object ends with only the one added below; an unlisted collision type leaves it with
        // none.
        for (int i = 0; i < collider2Ds.Length; i++)
        {
            UnityEngine.Object.DestroyImmediate(collider2Ds[i]);
        }

        switch (collisionInfo.collisionType)
        {
            case CollisionType.BoxCollider2D:
                BoxCollider2D box = go.AddComponent<BoxCollider2D>();
                box.size = collisionInfo.size;
                box.offset = collisionInfo.offset;
                break;
            case CollisionType.CapsuleCollider2D:
                CapsuleCollider2D capsule = go.AddComponent<CapsuleCollider2D>();
                capsule.size = collisionInfo.size;
                capsule.offset = collisionInfo.offset;
                capsule.direction = collisionInfo.direction;
                break;
            case CollisionType.CircleCollider2D:
                CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
                circle.radius = collisionInfo.radius;
                circle.offset = collisionInfo.offset;
                break;
            case CollisionType.PolygonCollider2D:
                PolygonCollider2D polygon = go.AddComponent<PolygonCollider2D>();
                polygon.points = collisionInfo.points;
                polygon.offset = collisionInfo.offset;
                break;
        }
    }
    #endregion

    /// <summary>
    /// 通过value获取key
    /// </summary>
    public static int TryGetKey(this Dictionary<int, int> dict, int value)
    {
        // Returns the key of the first entry, in enumeration order, whose value matches, or -1
        // when none does.
        foreach (var item in dict)
        {
            if (item.Value == value)
                return item.Key;
        }
        return -1;
    }
    /// <summary>
    /// 通用字典存储方法
    /// </summary>
    /// <typeparam name="TK"></typeparam>
    /// <typeparam name="TV"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void TryAdd<TK, TV>(this Dictionary<TK, TV> dict, TK key, TV value, Action addCallBack = null, Action updateCallBack = null)
    {
        // An existing key is overwritten, and updateCallBack fired, only when the new value is not
        // Equals to the stored one. A new key is added and fires addCallBack. Storing the same
        // value again fires nothing.
        if (dict.ContainsKey(key))
        {
            if (!(dict[key].Equals(value)))
            {
                dict[key] = value;
                if (updateCallBack != null)
                    updateCallBack();
            }
        }
        else
        {
            dict.Add(key, value);
            if (addCallBack != null)
                addCallBack();
        }
    }
    /// <summary>
    /// 通用字典删除方法
    /// </summary>
    /// <typeparam name="TK"></typeparam>
    /// <typeparam name="TV"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    public static void TryRemove<TK, TV>(this Dictionary<TK, TV> dict, TK key, Action removeCallBack = null)
    {
        // removeCallBack fires only when the key was present.
        if (dict.ContainsKey(key))
        {
            dict.Remove(key);
            if (removeCallBack != null)
                removeCallBack();
        }
    }
    /// <summary>
    /// 表判空添加
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    public static void TryAdd<T>(this List<T> list, T key, Action addCallBack = null)
    {
        // Keeps the list free of duplicates: the item is appended, and the callback fired, only
        // when Contains finds no equal item; Contains scans the whole list.
        if (!(list.Contains(key)))
        {
            list.Add(key);
            if (addCallBack != null)
                addCallBack();
        }
    }
    /// <summary>
    /// 表判空删除
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    public static void TryRemove<T>(this List<T> list, T key, Action removeCallBack = null)
    {
        // Removes only the first equal item; the callback fires only when one was found.
        if (list.Contains(key))
        {
            list.Remove(key);
            if (removeCallBack != null)
                removeCallBack();
        }
    }
    /// <summary>
    /// 将字符串转成对应枚举类型的值
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <returns></returns>
    public static T EnumParse<T>(this string name)
    {
        // Enum.Parse throws for a name that is not a member and also accepts numeric strings,
        // which DeserializeTalent relies on.
        return (T)Enum.Parse(typeof(T), name);
    }
    #region 对象序列化（有危险）
    /// <summary>
    /// 序列化天赋数组
    /// 按照字符串规则，返还可反序列化的字符串
    /// </summary>
    /// <param name="datas"></param>
    public static string SerializeTalent(this TalentData[] datas)
    {
        // Null or empty input gives an empty string.
        if (datas == null || datas.Length == 0)
            return string.Empty;
        string talentStr = string.Empty;
        char cSplit = ',';
        char talentSplit = ':';
        foreach (var talent in datas)
        {
            // Each talent is written as its integer type, a comma, its level and a colon, so types
            // 3 and 5 at levels 2 and 1 give "3,2:5,1:". DeserializeTalent expects the trailing
            // colon.
            talentStr += ((int)talent.Talents).ToString() + cSplit;
            talentStr += talent.Levels + "" + talentSplit;
        }
        return talentStr;
    }

    /// <summary>
    /// 反序列化天赋数组
    /// 按照字符串规则，返还天赋数组，失败时返回null
    /// </summary>
    /// <param name="talent"></param>
    /// <returns></returns>
    public static TalentData[] DeserializeTalent(this string talent)
    {
        char cSplit = ',';
        char talentSplit = ':';
        try
        {
            // Splitting "3,2:5,1:" on colons leaves a trailing empty piece, so the loop stops one
            // short of the last element; an empty string yields an empty array.
            string[] talents = talent.Split(talentSplit);
            List<TalentData> result = new List<TalentData>();
            for (int i = 0; i < talents.Length - 1; i++)
            {
                string[] info = talents[i].Split(cSplit);
                int lv = int.Parse(info[1]);
                // The type is parsed from its number, so it may match no member. Such entries
                // become NullTalent and keep their stored level. Valid ones have the level clamped
                // to 1 through that talent's MaxLv.
                TalentType type = Tools.EnumParse<TalentType>(info[0]);
                if (!Enum.IsDefined(typeof(TalentType), type)) //存档数据损坏时不清空，只是让数据临时失效
                    type = TalentType.NullTalent;
                else
                {
                    lv = Mathf.Clamp(lv, 1, TalentMgr.GetTalentInfo(type).MaxLv);
                }
                result.Add(new TalentData(type, lv));
            }
            return result.ToArray();
        }
        catch (Exception e)
        {
            // Any parse failure, such as a null string or a piece without a comma, discards the
            // whole array and returns null.
            LogDebug.LogError("反序列化天赋失败： " + e.Message);
            return null;
        }
    }
    #endregion
    #region 数学计算方法
    /// <summary>
    /// 获取0-100的随机数
    /// </summary>
    /// <returns></returns>
    public static int GetRandom100()
    {
        // The int overload of Range excludes its maximum, so this returns 0 to 99.
        return UnityEngine.Random.Range(0, 100);
    }
    /// <summary>
    /// 获取0-1的随机数
    /// </summary>
    public static float GetRandom()
    {
        // The float overload of Range includes both ends.
        return UnityEngine.Random.Range(0f, 1f);
    }
    public static int Random(int min, int max)
    {
        // max is exclusive here, while the float overload below includes it.
        return UnityEngine.Random.Range(min, max);
    }
    public static float Random(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }
    public static Vector3 Angle4Point(float ang)
    {
        // Returns a unit direction in the x-y plane for an angle in degrees by building (±1, tan)
        // and normalizing. Negative angles are raised by 360 once. Angles in (90, 270] get x = -1
        // and a negated tangent so the direction points left. Example: -30 becomes 330, giving (1,
        // -0.577), about (0.866, -0.5) after normalizing.
        Vector3 dir = Vector3.zero;
        if (ang < 0)
        {
            ang += 360;
        }
        if (ang > 90 && ang <= 270)
        {
            dir.x = -1;
            dir.y = -Mathf.Tan(ang * Mathf.PI / 180);
        }
        else
        {
            dir.x = 1;
            dir.y = Mathf.Tan(ang * Mathf.PI / 180);
        }
        return dir.normalized;
    }
    #endregion

    #region 加密方式 只是做一个简单的示例，可以根据自己的实际情况实现一个合理的容错加密方式
    /// <summary>
    /// 本局MD5加密
    /// </summary>
    /// <param name="strText"></param>
    /// <returns></returns>
    public static String  MD5Encrypt( string  strText)
    {
			// Hashes the text's bytes in Encoding.Default, which depends on the platform, and
			// returns 32 lowercase hex characters with the dashes removed.
			var md5 = new System.Security.Cryptography. MD5CryptoServiceProvider();
        var result = md5 .ComputeHash(System.Text.Encoding  .Default .GetBytes (strText ));
        return BitConverter.ToString(result).Replace("-", "").ToLower();
    }

    /// <summary>
    /// 公共MD5加密
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static String UserMd5(string str)
    {
        string cl = str;
        string pwd = string.Empty;
        // Uses UTF-8 bytes and uppercase hex, where MD5Encrypt uses Encoding.Default and
        // lowercase.
        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] s = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(cl));

        for (int i = 0; i < s.Length; i++)
        {
            pwd += s[i].ToString("X2");
        }

        return pwd;
    }
    #endregion
}

/// <summary>
/// SkeletonGraphic引用管理器
/// </summary>
public static class SkeletonGraphicReferencesMgr
{
    /// <summary>
    /// Maps each graphic to the holder GameObject its bundle is retained with; the holder is a
    /// child of the graphic, so it is destroyed along with the graphic.
    /// </summary>
    static Dictionary<SkeletonGraphic, GameObject> allGraphics = new Dictionary<SkeletonGraphic, GameObject>();
    public static void AddOrUpdateGraphics(SkeletonGraphic graphic, BundleInfo bundleInfo)
    {
        // Graphics destroyed since (with their scenes) are dropped; a failed load has no asset to hold.
        foreach (SkeletonGraphic destroyed in allGraphics.Keys.Where(g => g == null).ToList())
            allGraphics.Remove(destroyed);
        if (graphic.skeletonDataAsset == null)
            return;
        // Each call makes a new holder named after the asset. For a graphic already listed, the
        // map is pointed at the new holder, and then the old one is destroyed, so the new retain
        // exists before the old holder goes.
        GameObject obj = new GameObject(graphic.skeletonDataAsset.name);
        obj.transform.SetParent(graphic.transform);

        if (bundleInfo != null)
            bundleInfo.Retain(obj);

        if (allGraphics.ContainsKey(graphic))
        {
            GameObject oldObj = allGraphics[graphic];
            allGraphics[graphic] = obj;
            UnityEngine.Object.Destroy(oldObj);
        }
        else
        {
            allGraphics.Add(graphic, obj);
        }
    }
}
/// <summary>
/// 操作监视器
/// </summary>
public class CheckTimes
{
    /// <summary>
    /// The private parameterless constructor makes callers supply a limit.
    /// </summary>
    private CheckTimes() { }
    public CheckTimes(int count)
    {
        Count = count;
        Num = 0;
    }

    public int Count { get; private set; }
    public int Num { get; private set; }
    /// <summary>
    /// 检查标记  符合要求时返回true
    /// </summary>
    /// <returns></returns>
    public bool Check()
    {
        // True while fewer triggers than Count have been recorded.
        return Num < Count;
    }
    /// <summary>
    /// 触发检查，符合要求时返回true
    /// </summary>
    public bool Trigger()
    {
        // Counts first, then checks: with Count 3 the calls return true, true, false, and false
        // from then on; a Count of 0 or less makes every call false.
        Num++;
        return Check();
    }
}
public static class MD5Common
{
    //md5
    public static string GetMd5Hash(string strInput)
    {
        // Hashes Encoding.Default bytes and returns lowercase hex.
        System.Security.Cryptography.MD5 hmd5 = System.Security.Cryptography.MD5.Create();

        byte[] arrbytHashValue = hmd5.ComputeHash(System.Text.Encoding.Default.GetBytes(strInput));
          
        System.Text.StringBuilder loctringBuilder = new System.Text.StringBuilder();
        for (int i = 0; i < arrbytHashValue.Length; i++)
        {
            loctringBuilder.Append(arrbytHashValue[i].ToString("x2"));
        }
        return loctringBuilder.ToString();
    }
    //校验  
    public static bool VerifyMd5Hash(string strInput, string strHash)
    {
        // Hash the input.  
        string hashOfInput = GetMd5Hash(strInput);

        // Create a StringComparer an comare the hashes.  
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        // The comparison ignores case, so an uppercase hash also matches when the underlying bytes
        // agree.
        if (0 == comparer.Compare(hashOfInput, strHash))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

}
public static class EncryptString
{
    /// <summary>
    /// Key and IV are both the UTF-16 bytes of this string; DES needs exactly 8 bytes, so it must
    /// be four characters long.
    /// </summary>
    public static string encryptKey = "KEY0";//定义密钥


    //加密方法
    public static string Encrypt(string str)
    {
        // The plaintext is UTF-16 encoded and encrypted with the provider's default mode and
        // padding; the result is returned as Base64.
        System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
        byte[] key = System.Text.Encoding.Unicode.GetBytes(encryptKey);
        //把字符串放到byte数组中
        byte[] inputByteArray = System.Text.Encoding.Unicode.GetBytes(str);
        //建立加密对象的密钥和偏移量
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        var cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateEncryptor(key, key), System.Security.Cryptography.CryptoStreamMode.Write);
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        // FlushFinalBlock writes the padded last block; without it the ciphertext would be cut
        // short.
        cs.FlushFinalBlock();


        //返回加密后的字符串
        return System.Convert.ToBase64String(ms.ToArray());
    }

    //解密方法
    public static string Decrypt(string str)
    {
        // Mirrors Encrypt: Base64 in, same key and IV, UTF-16 out. Input that is not Base64, or
        // was encrypted with another key, can throw here.
        System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
        byte[] key = System.Text.Encoding.Unicode.GetBytes(encryptKey);
        //把字符串放到byte数组中
        byte[] inputByteArray = System.Convert.FromBase64String(str);
        //建立加密对象的密钥和偏移量
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        var cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateDecryptor(key, key), System.Security.Cryptography.CryptoStreamMode.Write);
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        cs.FlushFinalBlock();
        var result = System.Text.Encoding.Unicode.GetString(ms.ToArray());
        //返回解密后的字符串
        return result;
    }
}
public static class DaltetecMath
{
    /// <summary>
    /// Result of LianZX_JD.
    /// </summary>
    public enum CrossPointType
    {
        Null,
        Exist,
        Extension

    }
    /// <summary>
    /// Scratch bounds shared by every PointInLine call.
    /// </summary>
    static Vector3 _max;
    static Vector3 _min;

    /// <summary>
    /// Tests only the axis-aligned box spanned by p1 and p2, edges included, so any point inside
    /// that box counts, even one off the line itself.
    /// </summary>
    public static bool PointInLine(Vector3 p1, Vector3 p2, Vector3 point)
    {
        if (p1.x > p2.x)
        {
            _max.x = p1.x; _min.x = p2.x;
        }
        else
        {
            _min.x = p1.x; _max.x = p2.x;
        }

        if (p1.y > p2.y)
        {
            _max.y = p1.y; _min.y = p2.y;
        }
        else
        {
            _min.y = p1.y; _max.y = p2.y;
        }
        if (point.x >= _min.x && point.x <= _max.x && point.y >= _min.y && point.y <= _max.y)
        {
            return true;
        }
        return false; ;
    }
    /// <summary>
    /// Inclusive box test on x and y; z is ignored.
    /// </summary>
    public static bool CheckInAreaVector2(Vector3 tarPoint, Vector3 min, Vector3 max)
    {
        if (tarPoint.x <= max.x && tarPoint.x >= min.x && tarPoint.y <= max.y && tarPoint.y >= min.y)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 连线交点: where segment p1-p2 crosses segment p3-p4 in the x-y plane. Exist when the crossing
    /// lies on both segments, Extension when only the lines' extensions cross, Null (and a zero
    /// point) for parallel lines. The point takes its z from p1-p2.
    /// </summary>
    public static CrossPointType LianZX_JD(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 crossPoint)
    {
        crossPoint = Vector3.zero;
        Vector2 d1 = new Vector2(p2.x - p1.x, p2.y - p1.y);
        Vector2 d2 = new Vector2(p4.x - p3.x, p4.y - p3.y);
        float denominator = d1.x * d2.y - d1.y * d2.x;
        // Pairs whose 2D direction cross product is below 1e-6 in magnitude count as parallel.
        if (Mathf.Abs(denominator) < 1e-6f)
        {
            return CrossPointType.Null;
        }
        // t runs along p1-p2 and u along p3-p4; each is 0 at the first point and 1 at the second.
        Vector2 d3 = new Vector2(p3.x - p1.x, p3.y - p1.y);
        // Example: p1 (0,0), p2 (2,0), p3 (1,-1) and p4 (1,1) give denominator 4 and d3 (1,-1), so
        // t = 0.5 and u = 0.5. The point is then (1,0) and the result is Exist.
        float t = (d3.x * d2.y - d3.y * d2.x) / denominator;
        float u = (d3.x * d1.y - d3.y * d1.x) / denominator;
        crossPoint = p1 + (p2 - p1) * t;
        // The small tolerance lets crossings exactly at an endpoint count as Exist despite
        // rounding.
        const float e = 1e-5f;
        if (t >= -e && t <= 1 + e && u >= -e && u <= 1 + e)
        {
            return CrossPointType.Exist;
        }
        return CrossPointType.Extension;
    }
}
