/*
 * Tests UI3DModule, which shows a model prefab built from JSON by PrefabLoader behind a graphic on
 * an overlay canvas. The tests cover camera layering, keeping two modules apart, hiding and
 * releasing, reports about missing parts, mouse and touch gestures, and how UIModelCamCtrl aims
 * the camera. Setup builds the scene and shows one module. Frame and Drag feed Input for each
 * engine frame. Dispose destroys UI3DManager and resets the engine between tests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace AlteZo.Tests
{
    public class UI3DTests : IDisposable
    {
        // A camera rig as the game's model prefabs have it: the model, and the "camera"/"cameratarget" points.
        const string Rig = @"{""name"":""rig"",""children"":[
            {""name"":""body"",""components"":[{""type"":""UnityEngine.Transform"",""localPosition"":[0,1,0]}],
             ""children"":[{""name"":""head"",""components"":[{""type"":""UnityEngine.Transform"",""localPosition"":[0,0.6,0]}]}]},
            {""name"":""camera"",""components"":[{""type"":""UnityEngine.Transform"",""localPosition"":[0,1.2,3]}]},
            {""name"":""cameratarget"",""components"":[{""type"":""UnityEngine.Transform"",""localPosition"":[0,1,0]}]}]}";

        /// <summary>
        /// Drags and pinches start from this screen point.
        /// </summary>
        static readonly Vector2 Centre = new Vector2(960, 540);

        public void Dispose()
        {
            Singleton<UI3DManager>.DestroyInstance();
            EngineLoop.Reset();
        }

        /// <summary>An event system, an overlay canvas with the model view graphic, and a module shown on it.</summary>
        static (UI3DModule module, EmptyImage graphic, UIComponentFor3D gestures) Setup(bool withGestures = true)
        {
            new GameObject("EventSystem").AddComponent<StandaloneInputModule>();
            var canvas = new GameObject("UIRoot");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GraphicRaycaster>();
            var view = new GameObject("ModelView");
            view.transform.SetParent(canvas.transform, false);
            var graphic = view.AddComponent<EmptyImage>();
            var gestures = withGestures ? view.AddComponent<UIComponentFor3D>() : null;
            var module = UIHelper.CreateUI3DModule("RoleView");
            // Shows the rig with a 30° field of view and runs one frame so the layout and camera
            // are in place before the asserts.
            module.Show(PrefabLoader.Load(Rig), 30f, graphic, 0);
            EngineLoop.RunFrame();
            return (module, graphic, gestures);
        }

        /// <summary>
        /// The mouse is set on every frame, but touches are replaced only when some are passed.
        /// </summary>
        static void Frame(Vector2 mouse, int buttons, params Touch[] touches)
        {
            Input.SetMouse(mouse, buttons);
            if (touches.Length > 0)
                Input.SetTouches(touches);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// Moves add up from the press point. For example, Drag(Centre, (40,0), (40,5)) presses at
        /// (960,540), moves to (1000,540) and then (1040,545), and releases there.
        /// </summary>
        static void Drag(Vector2 from, params Vector2[] moves)
        {
            Frame(from, 1);
            foreach (var m in moves)
                Frame(from += m, 1);
            Frame(from, 0);
        }

        static Touch T(int id, Vector2 pos, TouchPhase phase) => new Touch { fingerId = id, position = pos, phase = phase };

        [Fact]
        public void ShowHideAndReleaseAModule()
        {
            var (module, graphic, gestures) = Setup();
            // The graphic is sized to 1136×640. Its 3DViewAnchor child does not take raycasts.
            Assert.Equal(new Vector2(1136, 640), graphic.rectTransform.sizeDelta);
            Assert.False(graphic.transform.Find("3DViewAnchor").GetComponent<EmptyImage>().raycastTarget);
            Transform rig = module.m_model_parent.GetChild(0), head = rig.Find("body/head");
            Camera cam = module.m_3d_view_control.m_3d_camera;
            Assert.True(cam.enabled);
            Assert.Equal(LayerMask.NameToLayer("UI3DModule"), head.gameObject.layer);
            // The head is moved to the UI3DModule layer, is in the camera's culling mask, and
            // projects inside the viewport in front of the camera.
            Assert.NotEqual(0, cam.cullingMask & (1 << head.gameObject.layer));
            Vector3 vp = cam.WorldToViewportPoint(head.position);
            Assert.True(vp.x > 0 && vp.x < 1 && vp.y > 0 && vp.y < 1 && vp.z > 0, vp.ToString());

            // A second module stands apart: its camera does not have the first one's model in view.
            var other = UIHelper.CreateUI3DModule("PetView");
            var petView = new GameObject("PetView");
            petView.AddComponent<UIComponentFor3D>();
            // Once shown, the second module's camera does not have the first module's head in
            // view.
            other.Show(PrefabLoader.Load(Rig), 30f, petView.AddComponent<EmptyImage>(), 0);
            vp = other.m_3d_view_control.m_3d_camera.WorldToViewportPoint(head.position);
            Assert.False(vp.x > 0 && vp.x < 1 && vp.y > 0 && vp.y < 1 && vp.z > 0, vp.ToString());

            module.Hide();
            // Hiding moves the model to the Build layer, turns the camera off and detaches the
            // camera from CamCtrl.
            Assert.Equal(LayerMask.NameToLayer("Build"), head.gameObject.layer);
            Assert.False(cam.enabled);
            Assert.Null(module.m_3d_view_control.CamCtrl.GetModelCam());

            module.Release();
            EngineLoop.RunFrame();
            // Release destroys the rig on the next frame, which the equality check against null
            // detects, and clears the gesture callbacks.
            Assert.True(rig == null);
            Assert.Null(gestures.onDrag);
            Assert.Null(gestures.onPlayerScale);

            UIHelper.RemoveAllUI3DModules();
            EngineLoop.RunFrame();
            Assert.True(module == null && other == null);
            Singleton<UI3DManager>.DestroyInstance();
            EngineLoop.RunFrame();
            // Destroying the manager removes UI3DRoot. Reading Instance afterwards gives a manager
            // that is not initialised.
            Assert.Null(GameObject.Find("UI3DRoot"));
            Assert.False(Singleton<UI3DManager>.Instance.IsInit);
        }

        [Fact]
        public void ShowReportsMissingPieces()
        {
            var errors = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += onLog;
            try
            {
                // No gesture component on the graphic: reported, and the model is shown all the same.
                var (module, _, _) = Setup(withGestures: false);
                // Without a gesture component, the error is logged but the model is still moved to
                // the UI3DModule layer.
                Assert.Contains(errors, e => e.Contains("ui_component_for_3d is null"));
                Assert.Equal(LayerMask.NameToLayer("UI3DModule"), module.m_model_parent.GetChild(0).gameObject.layer);
                // No graphic: reported, and nothing is shown.
                var bare = UIHelper.CreateUI3DModule("Bare");
                bare.Show(PrefabLoader.Load(Rig), 30f, null, 0);
                // Without a graphic, the error is logged, the model stays on layer 0 and the
                // camera stays off.
                Assert.Contains(errors, e => e.Contains("2d_graphic is null"));
                Assert.Equal(0, bare.m_model_parent.GetChild(0).gameObject.layer);
                Assert.False(bare.m_3d_view_control.m_3d_camera.enabled);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }

        [Fact]
        public void GesturesTurnLiftAndScaleTheModel()
        {
            var (module, _, gestures) = Setup();
            gestures.CanHandle = true;
            Transform anchor = module.m_model_parent, target = anchor.GetChild(0).Find("cameratarget");
            Camera cam = module.m_3d_view_control.m_3d_camera;

            // A sideways drag turns the model, modleRotateSpeed degrees a pixel, within the rotate limit.
            Drag(Centre, new Vector2(40, 0), new Vector2(40, 5));
            // The two horizontal moves add up to 80 px, so the expected yaw is 360 +
            // 80·modleRotateSpeed. With a limit of 30, a 400 px drag the other way stops at 30°.
            Assert.Equal(360f + 80 * UI3DParam.modleRotateSpeed, anchor.localEulerAngles.y, 2);
            module.Params.m_LimitRotateAngle = 30;
            Drag(Centre, new Vector2(-200, 0), new Vector2(-200, 0));
            Assert.Equal(30f, anchor.localEulerAngles.y, 2);

            // An upward drag lifts the model so that its target point follows the finger on screen.
            float before = cam.WorldToScreenPoint(target.position).y;
            Drag(Centre, new Vector2(0, 60));
            // A 60 px upward drag moves the target's screen height by 60 px, within 1 px, and
            // leaves the yaw unchanged.
            Assert.Equal(before + 60, cam.WorldToScreenPoint(target.position).y, 1f);
            Assert.Equal(30f, anchor.localEulerAngles.y, 2);

            // A pinch out scales up to maxScale, a pinch in down to minScale; neither turns the model.
            Vector2 a = Centre - new Vector2(50, 0), b = Centre + new Vector2(50, 0);
            Frame(a, 1, T(0, a, TouchPhase.Began));
            Frame(a, 1, T(0, a, TouchPhase.Stationary), T(1, b, TouchPhase.Began));
            // Spreading each finger 20 px apart takes their distance from 100 to 140 and scales
            // the model to 1 − scaleStep. Ten more spreads reach maxScale, and twenty narrowing
            // moves reach minScale.
            Frame(a -= new Vector2(20, 0), 1, T(0, a, TouchPhase.Moved), T(1, b += new Vector2(20, 0), TouchPhase.Moved));
            Assert.Equal(1f - UI3DParam.scaleStep, anchor.localScale.x, 4);
            for (int i = 0; i < 10; i++)
                Frame(a -= new Vector2(5, 0), 1, T(0, a, TouchPhase.Moved), T(1, b += new Vector2(5, 0), TouchPhase.Moved));
            Assert.Equal(UI3DParam.maxScale, anchor.localScale.x, 4);
            for (int i = 0; i < 20; i++)
                Frame(a += new Vector2(5, 0), 1, T(0, a, TouchPhase.Moved), T(1, b -= new Vector2(5, 0), TouchPhase.Moved));
            Assert.Equal(UI3DParam.minScale, anchor.localScale.x, 4);
            Assert.Equal(30f, anchor.localEulerAngles.y, 2);
            Frame(a, 0, T(0, a, TouchPhase.Ended), T(1, b, TouchPhase.Ended));

            // Without up-down, a vertical drag tilts the model within the vertical limit; without turning, nothing moves.
            gestures.CanUpDown = false;
            module.Params.m_VLimitRotateAngle = 10;
            Vector3 pos = anchor.localPosition;
            // With up-down off, an 80 px vertical drag tilts the model to the 10° limit and leaves
            // its position unchanged. With turning also off, a drag changes neither angle.
            Drag(Centre, new Vector2(0, 80));
            Assert.Equal(10f, anchor.localEulerAngles.x, 2);
            Assert.Equal(pos, anchor.localPosition);
            gestures.CanRot = false;
            Drag(Centre, new Vector2(-60, 0), new Vector2(0, -80));
            Assert.Equal(10f, anchor.localEulerAngles.x, 2);
            Assert.Equal(30f, anchor.localEulerAngles.y, 2);
        }

        [Fact]
        public void CamCtrlInitAimsTheCameraAtTheTarget()
        {
            var (module, _, _) = Setup();
            UIModelCamCtrl ctrl = module.m_3d_view_control.CamCtrl;
            Transform rig = module.m_model_parent.GetChild(0);
            Vector3 camPoint = rig.Find("camera").position, targetPoint = rig.Find("cameratarget").position;
            Assert.Equal(module.m_3d_view_control.m_3d_camera, ctrl.GetModelCam());
            Assert.Equal(30f, ctrl.GetModelCam().fieldOfView);
            // The camera sits on the rig's camera point, the centre is the target point, and
            // forward points from the camera point to the target.
            Assert.Equal(0f, Vector3.Distance(camPoint, ctrl.CamTrans.position), 4);
            Assert.Equal(0f, Vector3.Distance(targetPoint, ctrl.CenterPos), 4);
            Assert.Equal(0f, Vector3.Distance((targetPoint - camPoint).normalized, ctrl.CamTrans.forward), 4);

            // Init on another rig re-aims; a missing prefab leaves the camera where it is.
            var side = PrefabLoader.Load(Rig);
            side.transform.Find("camera").localPosition = new Vector3(4, 2, 0);
            ctrl.Init(side, 45f);
            Assert.Equal(45f, ctrl.GetModelCam().fieldOfView);
            // With the camera at (4,2,0) and the target at (0,1,0), forward becomes (−4,−1,0)
            // normalised, which equals (−1,−0.25,0) normalised. Init with no prefab keeps the 45°
            // field of view.
            Assert.Equal(0f, Vector3.Distance(new Vector3(-1, -0.25f, 0).normalized, ctrl.CamTrans.forward), 4);
            ctrl.Init(null, 10f);
            Assert.Equal(45f, ctrl.GetModelCam().fieldOfView);
        }
    }
}
