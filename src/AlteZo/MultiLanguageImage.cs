/*
 * Shows a localized sprite on the sibling Image. refresh resolves the image name plus ".png"
 * through the resource manifest and applies the loaded sprite as overrideSprite. It keeps one
 * ResHandle, which is released on the next different load or on destroy. Before serialization, any
 * sprite assigned to the Image is moved to overrideSprite and cleared from sprite, so the saved
 * Image holds no sprite reference of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using EasyAssetStreaming;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace AlteZo
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [RequireComponent(typeof(Image))]
    public class MultiLanguageImage : MultiLanguageBehaviour, ISerializationCallbackReceiver
    {
        public string image;                 //资源名称          
        void Start()
        {
        }

        private void OnDestroy()
        {
            mResHandle?.Dispose();
        }

       /// <summary>
       /// Manifest path of the sprite held by mResHandle; refresh compares it to skip reloading the
       /// same file.
       /// </summary>
       string loadImage = "";
       ResHandle mResHandle;
        public override string getValue()
        {
            return image;
        }

        public override string getPlusInfo()
        {
            return "";
        }

        public override void refresh()
        {
            // An empty image name leaves whatever sprite is currently shown.
            if (image.IsNullOrEmpty())
            {
                return;
            }
            string imagePath = ResourceManager.Instance.manifest.GetPath(image + ".png");

            // A reload is skipped only while a handle exists and the path matches; otherwise the
            // old handle is released before a new one is taken.
            if (mResHandle != null)
            {
                if (loadImage == imagePath)
                {
                    return;
                }
                else
                {
                    mResHandle.Dispose();
                }
            }
            loadImage = imagePath;
            mResHandle = ResourceManager.Instance.LoadSprite(image + ".png", (res) =>
            {
                GetComponent<Image>().overrideSprite = res.obj as Sprite;
            });
        }

        public override MultiLanguageItem.TYPE getType()
        {
            return MultiLanguageItem.TYPE.RESOURCE;
        }

        public void OnBeforeSerialize()
        {
            if (GetComponent<Image>().sprite != null)
            {
                GetComponent<Image>().overrideSprite = GetComponent<Image>().sprite;
                GetComponent<Image>().sprite = null;
            }
        }

        public void OnAfterDeserialize()
        {
        }

    }
}
