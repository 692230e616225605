/*
 * Static helpers shared across the game. They cover protobuf-net conversion between message
 * objects and byte arrays, null-tolerant show and hide of GameObjects, and number and time
 * formatting for display. They also cover lookups of transforms by child name, thin wrappers over
 * Unity's Time values, and bulk tag and layer assignment over a hierarchy. HashUtil turns strings
 * or bytes into a lowercase hexadecimal SHA-1 digest, using an algorithm instance held in a static
 * field. The GameTool methods keep no state of their own.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
namespace VelroVia
{
  public static class GameTool
  {
    #region protobuf
    /// <summary>
    /// protobuff 反序列化
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="datas"></param>
    /// <returns></returns>
    public static T PbDeserial<T>(byte[] datas) where T : class
    {
      // Null input throws, so a missing payload surfaces as an exception instead of a null
      // message; the stream is disposed once protobuf-net has read it.
      if (datas == null)
      {
        throw new Exception("空字节数组无法反序列化为消息对象");
      }
      var message = default(T);
      using (var ms = new MemoryStream(datas))
      {
        message = ProtoBuf.Serializer.Deserialize<T>(ms);
      }
      return message;
    }
    /// <summary>
    /// protobuff 序列化
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static byte[] PbSerial<T>(T obj) where T : class
    {
      // Null is rejected before serializing; ToArray returns only the bytes written, not the
      // stream's spare capacity.
      if (obj == null)
      {
        throw new Exception("要序列化的消息对象不能为空");
      }
      byte[] returnValue = null;
      using (var ms = new MemoryStream())
      {
        ProtoBuf.Serializer.Serialize<T>(ms, obj);
        returnValue = ms.ToArray();
      }
      return returnValue;
    }
    #endregion
    #region extend method
    internal static void SetVisible(Transform transform, bool v)
    {
      if (transform == null)
      {
        return;
      }
      SetVisible(transform.gameObject, v);
    }

    internal static void SetVisible(GameObject go, bool v)
    {
      if (go == null)
      {
        return;
      }

      // Compares activeSelf, the object's own flag, so a child hidden only by an inactive parent
      // still counts as active here.
      if (go.activeSelf == v)
        return;
      go.SetActive(v);
    }

    //SetVisible
    public static void SetVisible<T>(this T self, bool visible) where T : UnityEngine.Component
    {
      if (self == null) { return; }
      SetVisible(self.gameObject, visible);
    }
    #endregion

    //进度
    public static float GetPercent( int currentNum, int totalNum)
    {
      // A zero total yields 0 instead of dividing by zero.
      if (totalNum == 0)
      {
        return 0;
      }
      // Produces a percentage rounded up to one decimal: 1 of 3 gives 0.3333, times 1000 is
      // 333.33, ceiling 334, times 0.1 is 33.4.
      float f = currentNum * 1.0f / totalNum;
      float f2 = f * 1000;
      return Mathf.CeilToInt(f2) * 0.1f;
    }
    //数字转字符
    public static string ChangeNum2Str(int num)
    {
      // The magnitude is formatted and the sign restored afterwards, so negative numbers follow
      // the same thresholds as positive ones.
      int sign = 1;
      if (num < 0)
      {
        sign = -1;
        num = num * (-1);
      }

      // Values under ten thousand print as plain integers, for example 9999 prints as "9999".
      if (num < 10000)
      {
        return (num * sign).ToString();
      }
      else if (10000 <= num && num < 100000000)
      {
        // For example 12345 becomes 1.2345 and prints as "1.23万".
        float f = num / 10000.0f;
        f = f * sign;
        return string.Format("{0:f2}万", f);
      }
      else if (num >= 100000000)
      {
        // For example -250000000 becomes 2.5, then -2.5 after the sign is restored, and prints as
        // "-2.50亿".
        float f = num / 100000000.0f;
        f = f * sign;
        return string.Format("{0:f2}亿", f);
      }
      return "Null";
    }

    /// <summary>
    /// 求两个位置向量的距离
    /// </summary>
    /// <param name="v1"></param>
    /// <param name="v2"></param>
    /// <returns></returns>
    public static float Distance(Vector3 v1, Vector3 v2)
    {
      return Vector3.Distance(v1, v2);
    }

    public static float Distance(Transform tf1, Transform tf2)
    {
      // Both arguments are dereferenced without a null check; only world positions are compared.
      return Distance(tf1.position, tf2.position);
    }

    public static float Distance(GameObject go1, GameObject go2)
    {
      return Distance(go1.transform, go2.transform);
    }

    /// <summary>
    /// 查找子对象序号
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public static int GetChildIndex(Transform parent, Transform target)
    {
      // Compares references among direct children only. It returns -1 when target is not a direct
      // child, which includes deeper descendants.
      for (int i = 0; i < parent.childCount; i++)
      {
        if (parent.GetChild(i) == target)
        {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// 查找子对象的Component
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="childName"></param>
    /// <returns></returns>
    public static T FindChild<T>(this Transform self, string childName) where T : Component
    {
      Transform trans = self.FindChild(childName);
      if (trans != null)
      {
        return trans.GetComponent<T>();
      }

      return null;
    }

    /// <summary>
    /// 查找子对象
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="childName"></param>
    /// <returns></returns>
    public static Transform FindChild(this Transform self, string childName, bool isRecursive = false)
    {
      // Recursive mode searches the whole subtree; otherwise only the single lookup on self is
      // made.
      if (isRecursive)
      {
        GameObject go = GameTool.FindChildRecursive(self, childName);
        if (go != null)
          return go.transform;
        else
          return null;
      }
      else
      {
        return self.FindChild(childName);
      }
    }


    /// <summary>
    /// 递归查找子节点
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="childName"></param>
    /// <returns></returns>
    public static GameObject FindChildRecursive(Transform trans, string childName)
    {
      // Each node's own lookup runs before descending, then children are searched in index order.
      // A match inside an earlier child's subtree is therefore returned before any match under
      // later children, even a shallower one.
      var child = trans.FindChild(childName);
      if (child != null)
      {
        return child.gameObject;
      }

      int count = trans.childCount;
      GameObject go = null;
      for (int i = 0; i < count; i++)
      {
        child = trans.GetChild(i);
        go = FindChildRecursive(child, childName);
        if (go != null)
        {
          return go;
        }
      }

      return null;
    }

    /// <summary>
    /// 递归查找子节点
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="childName"></param>
    /// <returns></returns>
    public static T FindChildRecursive<T>(Transform trans, string childName) where T : Component
    {
      // Returns null both when no child matches and when the match has no T component.
      GameObject go = FindChildRecursive(trans, childName);
      if (go == null)
      {
        return null;
      }

      return go.GetComponent<T>();
    }

    public static string GetMinuteTime(float time, eTimeType type = eTimeType.HMS)
    {
      // Seconds are split into fields with fractions truncated. For 3725.9, h = 1, m = 125 / 60 =
      // 2 and s = 5, so HMS gives "01:02:05". The other format gives "02:05", dropping hours
      // rather than folding them into minutes.
      int h = (int)(time / 3600);
      int m = (int)(time % 3600 / 60);
      int s = (int)(time % 60);

      return type == eTimeType.HMS ? string.Format("{0:d2}:{1:d2}:{2:d2}", h, m, s) : string.Format("{0:d2}:{1:d2}", m, s);
    }

    /// <summary>
    /// 上一帧到当前帧的时间
    /// 上一帧到当前帧消耗的时间，如果游戏没有暂停过，timeScale 为1，则 deltaTime =1/fps
    /// </summary>
    /// <returns></returns>
    public static float GetDeltaTime()
    {
      return Time.deltaTime;
    }

    /// <summary>
    /// 不受timeScale影响的deltaTime值
    /// 如果游戏是暂停状态，timeScale 没有设置为1,则上一帧到当前帧的时间 chaotime 为0
    /// </summary>
    /// <returns></returns>
    public static float GetDeltaTimeUnScale()
    {
      // This keeps advancing while timeScale is 0, unlike GetDeltaTime.
      return Time.unscaledDeltaTime;
    }

    /// <summary>
    /// 当前游戏场景开始到现在的时长，秒
    /// </summary>
    /// <returns></returns>
    public static float GetTimeSinceLevelLoad()
    {
      return Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// 此帧开始游戏或应用程序开始的时间，秒
    /// </summary>
    /// <returns></returns>
    public static float GetRealtimeSinceStartup()
    {
      return Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 缩放后的帧时间
    /// </summary>
    /// <returns></returns>
    public static float GetTime()
    {
      return Time.time;
    }

    /// <summary>
    /// 设置游戏物体及其子物体的Tag
    /// </summary>
    /// <param name="go"></param>
    /// <param name="tag"></param>
    /// <param name="inCludeChild"></param>
    public static void SetTag(GameObject go, string tag, bool inCludeChild = true)
    {
      if (inCludeChild)
      {
        // GetComponentsInChildren(true) includes inactive descendants and go itself; the
        // assignment after the loop covers the case where children are excluded.
        Transform[] ts = go.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in ts)
        {
          t.gameObject.tag = tag;
        }
      }

      go.tag = tag;
    }

    /// <summary>
    /// 设置游戏物体及其子物体的Layer
    /// </summary>
    /// <param name="go"></param>
    /// <param name="layer"></param>
    /// <param name="inCludeChild"></param>
    public static void SetLayer(GameObject go, string layerName, bool inCludeChild = true)
    {
      if (go == null)
      {
        return;
      }

      // The name is resolved once and handed to the numeric overload.
      int layer = LayerMask.NameToLayer(layerName);
      GameTool.SetLayer(go, layer, inCludeChild);
    }

    public static void SetLayer(GameObject go, int layer, bool inCludeChild = true)
    {
      if (go == null)
      {
        return;
      }

      if (!inCludeChild)
      {
        go.layer = layer;
        return;
      }

      // GetComponentsInChildren(true) returns the root's own Transform too, so go and its inactive
      // descendants are all set.
      Transform[] ts = go.GetComponentsInChildren<Transform>(true);
      for (int i = 0; i < ts.Length; i++)
      {
        ts[i].gameObject.layer = layer;
      }
    }

    /// <summary>
    /// 比较go的Layer是否和layerName的Layer一样
    /// </summary>
    /// <param name="layerName"></param>
    /// <param name="go"></param>
    /// <returns>true:相同。false:不相同</returns>
    public static bool CompareLayer(GameObject go, string layerName)
    {
      int layer = LayerMask.NameToLayer(layerName);
      return GameTool.CompareLayer(go, layer);
    }

    public static bool CompareLayer(GameObject go, int layer)
    {
      // CompareTo returning 0 means the two layer indices are equal.
      return go.layer.CompareTo(layer) == 0;
    }
  }
}

namespace VelroVia
{
  /// <summary>
  /// 哈希计算 - 保留之前的
  /// </summary>
  public class HashUtil
  {
    /// <summary>
    /// One SHA-1 instance is shared by every call to Get through this static field.
    /// </summary>
    private static System.Security.Cryptography.HashAlgorithm ha = new System.Security.Cryptography.SHA1CryptoServiceProvider();

    public static string Get(string s)
    {
      // Strings are hashed as their UTF-8 bytes, giving a 40-character digest for the 20-byte
      // SHA-1 result.
      return Get(System.Text.Encoding.UTF8.GetBytes(s));
    }

    public static string Get(byte[] data)
    {
      byte[] returnData = ha.ComputeHash(data);
      return ToHexString(returnData);
    }

    /// <summary>
    /// 二进制以16进制输出为字符串
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static string ToHexString(byte[] bytes)
    {
      string hexString = string.Empty;
      if (bytes != null)
      {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for (int i = 0; i < bytes.Length; i++)
        {
          // X2 pads each byte to two uppercase digits, which are lowered afterwards, so bytes 0x0A
          // and 0xFF give "0aff". Null input returns the empty string.
          stringBuilder.Append(bytes[i].ToString("X2"));
        }
        hexString = stringBuilder.ToString().ToLower();
      }
      return hexString;
    }
  }

}
