/*
 * Component holding a float list that is set in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class BloomSetting : MonoBehaviour
{
    public List<float> bloomthresholds;


}
