/*
 * Holds a name and description pair for one debug achievement entry.
 */
using UnityEngine;
using UnityEngine.UI;

public struct DebugAchievementData
{
    public string name;
    public string desc;

    public DebugAchievementData(string pName, string pDesc)
    {
        name = pName;
        desc = pDesc;
    }
}
