/*
 * Loads the shader bundle asynchronously and keeps it loaded by retaining it under ShaderMgr. When
 * it arrives, every ShaderVariantCollection inside is warmed up unless already warm, which
 * compiles those variants before a scene needs them.
 */
using UnityEngine;
using VelroVia;

namespace VelroVia
{
    /// <summary>
    /// 控制shader资源 加载 释放 在切换场景的时候进行
    /// </summary>
    public class ShaderMgr : MonoSingleton<ShaderMgr>
    {
        /// <summary>
        /// 主要用于切换场景的时候
        /// 提前载入场景会使用到的shader
        /// 便于切换场景的时候处理
        /// </summary>
        public void ParseShader()
        {
            ABMgr.Instance.LoadBundleAsync(
                ABPathTools.ShadersAB(),
                (BundleInfo _abInfo) =>
                {
                    //暂时不卸载 或者切换的时候进行统一卸载
                    _abInfo.Retain(ShaderMgr.Instance);
                    // All variant collections in the bundle are loaded at once.
                    ShaderVariantCollection[] _shaders = _abInfo.Bundle.LoadAllAssets<ShaderVariantCollection>();
                    foreach (var item in _shaders)
                    {
                        // Collections that are already warm are skipped, so calling this again
                        // adds little work.
                        if (!item.isWarmedUp)
                        {
                            item.WarmUp();
                        }
                    }
                }
            );
        }
    }
}
