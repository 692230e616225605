/*
 * The panel's enum type is serialized as text and rebuilt after deserialization by Enum.Parse,
 * which throws on an unknown name.
 */
using UnityEngine;
using System;

[Serializable]
public class UIPanelInfo:ISerializationCallbackReceiver {
    [NonSerialized]
    public UIPanelType panelType;

    public string panelTypeString;
    public string path;
    public void OnBeforeSerialize() {

    }

    public void OnAfterDeserialize() {
        panelType = (UIPanelType)Enum.Parse(typeof(UIPanelType), panelTypeString);

    }

}
