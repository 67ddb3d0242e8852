/*
 * Looks up materials by exact name in a serialized array of name/material pairs. Each call scans
 * the array in order, and GetMaterial returns the first match, or null when no entry matches.
 */
using System;
using System.Linq;
using UnityEngine;
namespace AlteZo
{
    public class MaterialCacheComponent : MonoBehaviour
    {

        [SerializeField] private MaterialInfo[] mCache = new MaterialInfo[0];

        public bool HasMaterial(string matName)
        {
            return mCache.Any(materialInfo => materialInfo.MatName.Equals(matName));
        }
        
        public Material GetMaterial(string matName)
        {
            return mCache.Where(materialInfo => materialInfo.MatName.Equals(matName))
                         .Select(materialInfo => materialInfo.MatRes).FirstOrDefault();
        }
        
    }
}
