/*
 * Serializable container for a list of UIPanelInfo records.
 */
using System;
using System.Collections.Generic;
[Serializable]
class PanelTypeJson {
    public List<UIPanelInfo> infos = new List<UIPanelInfo>();
}
