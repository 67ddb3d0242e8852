/*
 * Extension and static helpers, marked for xLua, for Unity GameObjects, Transforms,
 * RectTransforms, UI graphics and strings. Hierarchy helpers walk parent or child links to find,
 * filter, reparent, destroy or name nodes. Position, colour and rotation setters take plain
 * floats, and several methods return results as separate floats through out parameters.
 * GetChildByName backs the GetChild* shortcuts and GameObject.GetChildByName, and
 * AddChild/SetParent reset the child into its parent's local space. The Raycast overloads forward
 * to Physics.Raycast, and GetKeyboardHeight queries Android views through JNI.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlteZo;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using AlteZo.UI;
using XLua;

namespace AlteZo
{
    [Hotfix]
    [LuaCallCSharp(GenFlag.No)]
    public static class UnityExtension
    {
        public static T SafeGetComponent<T>(this GameObject go) where T : Component
        {
            // Get-or-add: returns the existing component or attaches a new one. A null GameObject
            // logs an error and returns null.
            if (go == null)
            {
                Logger.LogError("Null Pointer Exception!!");
                return default(T);
            }
            T t = go.GetComponent<T>();
            if (t == null)
            {
                t = go.AddComponent<T>();
            }
            return t;
        }

        /// <summary>
        /// 将child设为parent的子节点，并且让child重置到本地坐标0点
        /// </summary>
        /// <param name="parent">The parent gameobject.</param>
        /// <param name="child">The child gameobject.</param>
        public static void AddChild(this GameObject parent, GameObject child)
        {
            if (parent != null && child != null)
            {
                // SetParent keeps the world position here, but ResetLocal then zeroes local
                // position and rotation and sets unit scale, so the child ends up at the parent's
                // origin. Only the child's own layer is copied, not its descendants'.
                child.transform.SetParent(parent.transform);
                child.layer = parent.layer;
                child.transform.ResetLocal();
            }
        }

        public static void SetParent(this GameObject child, GameObject parent)
        {
            // Arguments are swapped into AddChild, so a null parent or child makes this do
            // nothing.
            parent.AddChild(child);
        }

        public static void ResetRectTransform(this GameObject go)
        {
            if (go != null)
            {
                // Resolves to the RectTransform overload of Reset, which zeroes anchored position
                // and size. A missing RectTransform does nothing because that overload checks for
                // null.
                go.GetComponent<RectTransform>().Reset();
            }
        }

        /// <summary>
        /// 获取子节点，name为路径
        /// </summary>
        /// <returns>The child by name.</returns>
        public static Transform GetChildByName(this GameObject gameObject, string name)
        {
            return gameObject.transform.GetChildByName(name);
        }

        /// <summary>
        /// 获得节点的路径
        /// </summary>
        /// <returns>The hierachy path.</returns>
        public static string GetHierachyPath(this GameObject go)
        {
            if (go == null)
            {
                return "";
            }
            // Builds the path from the node upward, so Root > UI > Btn gives "/Root/UI/Btn", with
            // a leading slash and no trailing one. Null gives an empty string.
            string name = "/" + go.name;
            while (go.transform.parent != null)
            {
                go = go.transform.parent.gameObject;
                name = "/" + go.name + name;
            }
            return name;
        }

        /// <summary>
        /// 设置节点及子节点layer
        /// </summary>
        /// <param name="go">Go.</param>
        /// <param name="layer">Layer.</param>
        public static void SetAllLayer(this GameObject go, int layer)
        {
            // GetComponentsInChildren includes the root but skips inactive descendants by default,
            // so those keep their layer.
            var list = go.GetComponentsInChildren<Transform>();
            foreach (var item in list)
            {
                item.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// 设置X坐标
        /// </summary>
        public static Transform SetX(this Transform transform, float x, bool isLocal = true)
        {
            // Null returns null, so chained calls such as t.SetX(1).SetY(2) pass the null along
            // instead of throwing here.
            if (transform == null)
            {
                return null;
            }
            // isLocal picks localPosition (relative to the parent) or world position. The other
            // two axes keep their current values.
            if (isLocal)
            {
                transform.localPosition =
                    new Vector3(x, transform.localPosition.y, transform.localPosition.z);
            }
            else
            {
                transform.position = new Vector3(x, transform.position.y, transform.position.z);
            }
            return transform;
        }

        /// <summary>
        /// 设置Y坐标
        /// </summary>
        public static Transform SetY(this Transform transform, float y, bool isLocal = true)
        {
            if (transform == null)
            {
                return null;
            }
            if (isLocal)
            {
                transform.localPosition =
                    new Vector3(transform.localPosition.x, y, transform.localPosition.z);
            }
            else
            {
                transform.position = new Vector3(transform.position.x, y, transform.position.z);
            }
            return transform;
        }

        /// <summary>
        /// 设置Z坐标
        /// </summary>
        public static Transform SetZ(this Transform transform, float z, bool isLocal = true)
        {
            if (transform == null)
            {
                return null;
            }
            if (isLocal)
            {
                transform.localPosition =
                    new Vector3(transform.localPosition.x, transform.localPosition.y, z);
            }
            else
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, z);
            }
            return transform;
        }

        /// <summary>
        /// 重置位置到世界坐标原点
        /// </summary>
        /// <param name="transform">Transform.</param>
        public static void Reset(this Transform transform)
        {
            if (transform != null)
            {
                // Works in world space, unlike ResetLocal. Scale is still set locally because
                // Transform's world scale is read-only.
                transform.position = Vector3.zero;
                transform.rotation = Quaternion.identity;
                transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// 重置位置到本地坐标原点
        /// </summary>
        public static void ResetLocal(this Transform transform)
        {
            if (transform != null)
            {
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
                transform.localScale = Vector3.one;
            }
        }

        public static Transform GetChildByName(this Transform tr, string name)
        {
            // Direct children are checked first, then each child's subtree in turn, so a direct
            // child wins over a deeper match. Deeper levels are searched depth-first per child.
            // Only a node's own name is compared, and tr itself is never tested.
            foreach (var childTr in tr)
            {
                Transform child = (Transform) childTr;
                if (child.name == name)
                    return child;
            }

            foreach (var childTr in tr)
            {
                Transform child = (Transform) childTr;
                Transform result = child.GetChildByName(name);
                if (result != null) return result;
            }

            return null;
        }

        /// <summary>
        /// 递归获取子Transform
        /// </summary>
        /// <param name="filter">过滤函数</param>
        public static void FilterChildren(this Transform transform, ref List<Transform> list, Func<Transform, bool> filter)
        {
            // Recurses only into children that pass the filter, so a failing node hides its whole
            // subtree. Descendants are added before their parent: A passing with a passing child B
            // gives [B, A]. The list must already exist.
            foreach (Transform child in transform)
            {
                if (filter(child))
                {
                    child.FilterChildren(ref list, filter);
                    list.Add(child);
                }
            }
        }

        public static void DestroyChildren(this Transform transform)
        {
            // Goes from the last index down because DestroyImmediate detaches each child at once,
            // shifting the indices of later siblings.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }

        public static void Reset(this RectTransform transform)
        {
            if (transform != null)
            {
                // Unlike the Transform overload, this works on anchored position and size. A zero
                // sizeDelta makes the rect match its anchors' extent.
                transform.anchoredPosition3D = Vector3.zero;
                transform.sizeDelta = Vector2.zero;
                transform.localScale = Vector3.one;
            }
        }

        public static string GetPath(this Transform obj)
        {
            StringBuilder stringBuilder = new StringBuilder();
            while (obj != null)
            {
                // Prepends each name with a trailing slash, so Root > UI > Btn gives
                // "Root/UI/Btn/", unlike GetHierachyPath's "/Root/UI/Btn". Null gives an empty
                // string.
                stringBuilder.Insert(0, $"{obj.name}/");
                obj = obj.parent;
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// 设置图形颜色
        /// </summary>
        /// <param name="graphic"></param>
        /// <param name="r">red 0~1</param>
        /// <param name="g">green 0~1</param>
        /// <param name="b">blue 0~1</param>
        /// <param name="a">alpha 0~1</param>
        public static void SetTextColor(this Graphic graphic, float r, float g, float b, float a)
        {
            graphic.color = new Color(r, g, b, a);
        }

        //设置缩放
        public static void SetLocalScale(this RectTransform transform, float x, float y, float z)
        {
            transform.localScale = new Vector3(x, y, z);
        }

        //设置本地坐标
        public static void SetLocalPosition(this RectTransform transform, float x, float y, float z)
        {
            transform.localPosition = new Vector3(x, y, z);
        }

        //设置本地坐标x
        public static void SetLocalPositionX(this RectTransform transform, float x)
        {
            // localPosition returns a copy, so the whole vector is read, edited and written back;
            // only x changes.
            var pos = transform.localPosition;
            pos.x = x;
            transform.localPosition = pos;
        }

        //设置本地坐标y
        public static void SetLocalPositionY(this RectTransform transform, float y)
        {
            var pos = transform.localPosition;
            pos.y = y;
            transform.localPosition = pos;
        }

        public static void SetAnchorPosition(this RectTransform transform, float x, float y, float z)
        {
            // The Vector3 is converted to a Vector2, so z is dropped.
            transform.anchoredPosition = new Vector3(x, y, z);
        }

        public static void SetRotation(this RectTransform transform, float x, float y, float z, float w = 1f)
        {
            // Takes raw quaternion components, not Euler angles. Zero x, y and z with w = 1 give
            // the identity rotation.
            transform.rotation = new Quaternion(x, y, z, w);
        }

        public static void SetAlpha(this Image img, float alpha)
        {
            // Only alpha changes; the existing RGB is kept.
            var color = img.color;
            img.color = new Color(color.r, color.g, color.b, alpha);
        }

        public static void SetColor(this Image img, float r, float g, float b, float alpha)
        {
            img.color = new Color(r, g, b, alpha);
        }

        public static string StringReplaceEx(this string value, params object[] param)
        {
            // When CollectionExtension.IsNullOrEmpty reports the params, value is returned
            // untouched.
            if (CollectionExtension.IsNullOrEmpty(param))
            {
                return value;
            }

            for (int i = 0; i < param.Length; i++)
            {
                // Placeholders are 1-based and every occurrence is replaced: "#v1# has #v2#" with
                // ("gold", 3) becomes "gold has 3".
                string toBeReplacedTxt = $"#v{i + 1}#";
                value = value.Replace(toBeReplacedTxt, param[i].ToString());
            }
            return value;
        }

        #region -----RectTransform-----

        public static Vector3[] GetWorldCornersEx(this RectTransform rectTransform)
        {
            // Allocates a new four-element array on each call, filled in Unity's corner order.
            Vector3[] vector3s = new Vector3[4];
            rectTransform.GetWorldCorners(vector3s);
            return vector3s;
        }
            
        public static Vector3[] GetLocalCornersEx(this RectTransform rectTransform)
        {
            Vector3[] vector3s = new Vector3[4];
            rectTransform.GetLocalCorners(vector3s);
            return vector3s;
        }

        public static Vector3 AppendLocalPosition(this RectTransform rectTransform, float x,float y)
        {
            // z is 0, so only x and y shift.
            return rectTransform.AppendLocalPosition(new Vector3(x,y));
        }
            
        public static Vector3 AppendLocalPosition(this RectTransform rectTransform, Vector3 vector3)
        {
            // Adds the offset to the current local position and returns the resulting position.
            Vector3 resultPos = rectTransform.localPosition;
            resultPos += vector3;
            rectTransform.localPosition = resultPos;
            return resultPos;
        }
        
        public static Vector2 RectangleContainsScreenPoint(this RectTransform rectTransform, Vector3 screenPoint, Camera camera) {
            // Despite the name, this returns the point in the rectangle's local space. The success
            // flag from ScreenPointToLocalPointInRectangle is not returned.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, camera, out var vector2);
            return vector2;
        }
        
        public static void RectangleContainsScreenPoint (this RectTransform rectTransform, float x, float y, Camera camera,out float ox, out float oy) {
            var point = new Vector2(x, y);
            Vector2 result;
            // Same conversion as the Vector2 overload, but the local point comes back as two out
            // floats.
            RectTransformUtility.ScreenPointToLocalPointInRectangle (rectTransform, point, camera, out result);
            ox = result.x;
            oy = result.y;
        }

        #endregion

        #region ---常用的UI对象class----

        public static bool IsNull(this UnityEngine.Object obj)
        {
            // Uses UnityEngine.Object's == operator, so an object that has been destroyed also
            // reports true, not only a real null reference.
            return obj == null;
        }

        public static Image GetChildImage(this Transform root, string childName)
        {
            // Returns null when no descendant has that name or it lacks the component. ?. works
            // here because GetChildByName returns a real null when nothing matches.
            return root.GetChildByName(childName)?.GetComponent<Image>();
        }


        public static AlteZoButton GetChildButton(this Transform root, string childName)
        {
            return root.GetChildByName(childName)?.GetComponent<AlteZoButton>();
        }

        public static Text GetChildText(this Transform root, string childName)
        {
            return root.GetChildByName(childName)?.GetComponent<Text>();
        }

        public static TextMeshProUGUI GetChildTmp(this Transform root, string childName)
        {
            return root.GetChildByName(childName)?.GetComponent<TextMeshProUGUI>();
        }

        #endregion

        public static void SetOptions(this Dropdown dropdown, params string[] options) {
            // Appends to the existing options without clearing them first.
            dropdown.AddOptions(new List<string>(options));
        }

        /// <summary>
        /// 获取字符串真实长度,因为中文或者特殊字符长度1,unity为2
        /// </summary>
        /// <param name="str">需要判断大小的字符串</param>
        public static int GetStringRealLength(string str)
        {
            int lenTotal = 0;
            // Each UTF-16 char is tested on its own: a match in either range adds 2 and any other
            // char adds 1. So "ab" plus one character from the first range gives 4. Both regexes
            // are rebuilt on every call.
            var regCN = new System.Text.RegularExpressions.Regex("^[\u2E80-\u9FFF]$");
            var regWS = new System.Text.RegularExpressions.Regex("^[\uFF00-\uFFFF]$");
            for (int i = 0; i < str.Length; i++)
            {
                    if (regCN.IsMatch(str[i].ToString()) || regWS.IsMatch(str[i].ToString()))
                        lenTotal = lenTotal + 2;
                else
                        lenTotal = lenTotal + 1;
                        }
            return lenTotal;
        }

        //获取虚拟键盘高度
        public static int GetKeyboardHeight()
        {
            using(AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
                using AndroidJavaObject unityPlayer = currentActivity.Get<AndroidJavaObject>("mUnityPlayer");
                using AndroidJavaObject unityView = unityPlayer.Call<AndroidJavaObject>("getView");
                using AndroidJavaObject unityActivityView = unityPlayer.Get<AndroidJavaObject>("b");
				
                // Returns 0 if either view is missing.
                if(unityView == null || unityActivityView == null)
                {
                    return 0;
                }
                int contentHeight = 0;
                using AndroidJavaObject window = unityActivityView.Call<AndroidJavaObject>("getWindow");
                using AndroidJavaObject decorView = window.Call<AndroidJavaObject>("getDecorView");
                if(decorView != null)
                {
                    contentHeight = decorView.Call<int>("getHeight");
                }
                using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
                {
                unityView.Call("getWindowVisibleDisplayFrame", rect);
                    // Result = display height − visible frame height + decor view height. With no
                    // decor view the last term is 0, for example 2400 − 1500 + 0 = 900.
                    return Display.main.systemHeight - rect.Call<int>("height") + contentHeight;
                }
            }
        }

        //为了解决在使用版本间不兼容的问题
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // Each overload passes its arguments unchanged to the matching Physics.Raycast.
            return Physics.Raycast(ray, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.Raycast(ray, out hitInfo, maxDistance);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Physics.Raycast(ray, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.Raycast(origin, direction, out hitInfo, maxDistance);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Physics.Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Physics.Raycast(origin, direction, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Physics.Raycast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static void WorldToScreenPoint(this Camera cam, float x, float y, float z,out float ox, out float oy) {
            var worldPoint = new Vector3 (x, y, z);
            // Only the screen x and y are returned; z, the distance from the camera, is dropped.
            var screenPoint = cam.WorldToScreenPoint (worldPoint);

            ox = screenPoint.x;
            oy = screenPoint.y;
        }
        [Hotfix]
        public static int HotfixSampleAdd(int a, int b)
        {
            return a - b;
        }
    }
}
