/*
 * Lets one call swap the material on a fixed set of child Text and Image components and later
 * restore each component's own material. Bind, which runs only in the editor, fills the serialized
 * lists from the hierarchy. Awake drops unusable entries and records each remaining component's
 * starting material by its GameObject. SetMaterial either applies one material to every listed
 * component or, when given null, puts the recorded materials back.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace AlteZo
{
    [DisallowMultipleComponent]
    public class ResetChildsMaterialComponent : MonoBehaviour
    {
        [SerializeField] private List<Text> mCacheTexts = new List<Text>(0);
        [SerializeField] private List<Image> mCacheImages = new List<Image>(0);

        private Dictionary<GameObject, Material> mCacheMaterial = new Dictionary<GameObject, Material>();
        
        private void Awake()
        {
            // Entries that are null or have no material are removed, so every component left in
            // the lists has a recorded material.
            mCacheTexts = mCacheTexts
                          .Where(text => text != null && text.material != null).ToList();
            
            mCacheImages = mCacheImages
                           .Where(image => image != null && image.material != null).ToList();

            foreach (var text in mCacheTexts)
            {
                // Entries are keyed by GameObject, so a component listed twice makes Add throw.
                mCacheMaterial.Add(text.gameObject,text.material);
            }

            foreach (var image in mCacheImages)
            {
                mCacheMaterial.Add(image.gameObject,image.material);
            }
        }

        public void SetMaterial(Material material)
        {
            if (material == null)
            {
                foreach (var image in mCacheImages)
                {
                    if (image != null)
                    {
                        // A component with no recorded material is set to null.
                        image.material = mCacheMaterial.ContainsKey(image.gameObject) ?mCacheMaterial[image.gameObject]: null;
                    }
                }

                foreach (var text in mCacheTexts)
                {
                    if (text != null)
                    {
                        text.material = mCacheMaterial.ContainsKey(text.gameObject) ?mCacheMaterial[text.gameObject]: null;
                    }
                }
            }
            else
            {
                foreach (var image in mCacheImages)
                {
                    if (image != null)
                    {
                        image.material = material;
                    }
                }

                foreach (var text in mCacheTexts)
                {
                    if (text != null)
                    {
                        text.material = material;
                    }
                }
            }
        }

        /// <summary>
        /// Calls to this method are removed from builds that lack UNITY_EDITOR. Inactive children
        /// are included in the search.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public void Bind()
        {
            mCacheImages.Clear();
            mCacheImages.AddRange(GetComponentsInChildren<Image>(true));

            mCacheTexts.Clear();
            mCacheTexts.AddRange(GetComponentsInChildren<Text>(true));
        }

    }
}
