/*
 * Holds the asset bundle build layout as a ScriptableObject: a root directory, shader, sound,
 * config and prefab directories, and an output directory one level above Assets. Two lists decide
 * how each listed directory is packed, either whole into one bundle or as one bundle per entry.
 */
using System.Collections.Generic;
using UnityEngine;
using VelroVia;
//项目的配置包,数据结构是:以Scriptable为父类,存储在assets/art/ab/下的一个固定的名字的文件

public class ProjConfigObj : ScriptableObject
{
    //文件基路径,此路径所引用的所有文件都将分散成多个assetbundle
    public string baseDir = "assets/art/ab";

    //着色器目录,名称必须小写,此目录下的文件资源统一打包在一起
    public string shaderDir = "assets/art/ab/shaders";

    //音效的文件夹
    public string soundsDir = "assets/art/ab/sounds";

    //配置文件夹
    public string configsDir = "assets/art/ab/configs";

    //prefabDir , 此路径包含的文件都将是单独的Assetbundle ,都继承BaseDir的目录规则
    //除shaderDir名称保留外,其余任何目录都需要在下方的wholePackDir和allAlonePackDir里面枚举包括一下,以便统一资源打包
    public string prefabsDir = "assets/art/ab/prefabs";
    public string uiprefabDir = "assets/art/ab/prefabs/ui";

    //Assetbundle编辑路径,在工程根路径下,所以是Assets的上一级目录
    public string editorABDir = "Assets/../assetbundles";

    //将整个目录下的文件都打包为一个assetbundle,不考虑目录结构
    //路径包含BaseDir路径
    public List<string> wholePackDir = new List<string>();

    //所有的目录和文件都打包为单独的bundle
    //路径包含BaseDir路径
    public List<string> allAlonePackDir = new List<string>();

    /// <summary>
    /// Field initializers have already run here, so the lists receive the default paths above. The
    /// UI entry comes from Define.PATH_SOURCE_UI, not from uiprefabDir.
    /// </summary>
    public ProjConfigObj()
    {
        //不在数组中的,不会自动打包
        wholePackDir.Add(shaderDir);
        wholePackDir.Add(configsDir);

        allAlonePackDir.Add(prefabsDir);
        allAlonePackDir.Add(soundsDir);

        allAlonePackDir.Add(Define.PATH_SOURCE_UI);
    }
}
