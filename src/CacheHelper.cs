/*
 * Each call builds a new GameObject named Cache under the Boot root and returns its transform.
 */
using UnityEngine;
using AlteZo;

public class CacheHelper 
{
    public static Transform GetRoot()
    {
        GameObject objCache = new GameObject("Cache");
        Transform root = objCache.transform;
        root.parent = Boot.GetInstance().Root;
        return root;
    }
}
