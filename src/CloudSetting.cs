/*
 * Inspector-set data: a time window, a vertical offset, a colour array and a list of integer
 * start-end ranges.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudSetting : MonoBehaviour
{
    public float ShowCloudStartTime;
    public float ShowCloudEndTime;
    public float yOffset;
    public Color[] Colors;
    public List<CloudDistanceData> cloudList;
}

[System.Serializable]
public class CloudDistanceData
{
    public int Start;
    public int End;
}
