/*
 * Runs the camera proxy and the EasyTouch bridge frame by frame through EngineLoop.
 * CameraTouchHost makes the per-frame calls: touch input in Update, then EasyTouch's late step and
 * the camera manager in LateUpdate. Rig builds a camera under a root, initialises it through
 * CCameraProxy and aims it at a hero; tests then feed drags, twists, swipes and zooms, and check
 * CameraCommData's angles at once and the root's position after frames. Expected numbers come from
 * deltaTime 0.02 times each state's speeds. The last tests run Lua chunks to see what reaches
 * CurStateOver and TouchProxy_OnCSEvent.
 */
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>Plays Boot's per-frame part for the camera and touch (Boot itself starts the whole game).</summary>
    class CameraTouchHost : MonoBehaviour
    {
        /// <summary>
        /// EasyTouch reads the frame's touches in Update, before LateUpdate runs EasyTouch's late
        /// step and then the camera manager with the same deltaTime.
        /// </summary>
        void Update()
        {
            EasyTouchController.Instance.Update(Time.deltaTime);
        }

        void LateUpdate()
        {
            EasyTouchController.Instance.DoLateUpdate();
            CCameraManager.Instance.LateUpdate(Time.deltaTime);
        }
    }

    public class CameraTouchTests : IDisposable
    {
        Transform root;

        /// <summary>
        /// Each test gets a fresh EngineLoop with a 0.02 s step, the deltaTime every expected
        /// number below is built from, plus a host object for the per-frame calls.
        /// </summary>
        public CameraTouchTests()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
            new GameObject("Host").AddComponent<CameraTouchHost>();
        }

        /// <summary>
        /// The singletons are destroyed, and CCameraProxy's static limits, offset and target are
        /// set to the values the tests start from, because the next test shares them.
        /// </summary>
        public void Dispose()
        {
            Singleton<EasyTouchController>.DestroyInstance();
            Singleton<CCameraManager>.DestroyInstance();
            Singleton<LuaEngine>.DestroyInstance();
            CCameraProxy.SetAngleLimit(-50, 90);
            CCameraProxy.SetDistanceLimit(0, 1000);
            CCameraProxy.SetYOffset(0);
            CCameraProxy.SetCameraTarget(Vector3.zero, Vector2.zero, 0);
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
        }

        /// <summary>
        /// Input updates yaw and pitch at once, so these checks need no frame; the tolerance is
        /// 0.01 degree.
        /// </summary>
        static void Angles(float yaw, float pitch)
        {
            Assert.Equal(yaw, CameraCommData.XCurrentAngle, 0.01f);
            Assert.Equal(pitch, CameraCommData.YCurrentAngle, 0.01f);
        }

        static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                EngineLoop.RunFrame();
        }

        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
        }

        /// <summary>Camera root with the camera below it and a hero to look at; Init and SetCameraData as Lua calls them.</summary>
        Transform Rig(float minDis = 2, float maxDis = 20)
        {
            // Init sets field of view 45, near 0.5 and far 500 plus the distance limits.
            // SetCameraData aims at the hero with height 1.5 and distance 10, and one frame lets
            // the manager place the rig.
            root = new GameObject("CameraRoot").transform;
            var cam = new GameObject("Main Camera");
            cam.AddComponent<Camera>();
            cam.transform.SetParent(root, false);
            CCameraProxy.Init(root, 45, 0.5f, 500, minDis, maxDis, 0);
            var hero = new GameObject("Hero").transform;
            hero.position = new Vector3(1, 0, 2);
            CCameraProxy.SetCameraData(hero, 1.5f, 10);
            EngineLoop.RunFrame();
            return hero;
        }

        /// <summary>Where the root should stand: LootPos plus (X, Y, -distance) turned by pitch and yaw.</summary>
        static Vector3 Pose(Transform hero, float pitch, float yaw, float distance, float yOffset = 1.5f)
        {
            // E.g. hero (1, 0, 2), pitch 30, yaw 0, distance 8, with CameraCommData.X and Y at 0:
            // (0, 0, -8) turned 30 degrees up is (0, 4, -6.93), so the root stands at (1, 5.5,
            // -4.93).
            return hero.position + new Vector3(0, yOffset, 0) + Quaternion.Euler(pitch, yaw, 0) * new Vector3(CameraCommData.X, CameraCommData.Y, -distance);
        }

        [Fact]
        public void RigStandsAtLootPosPlusDistanceTurnedByPitchAndYaw()
        {
            var hero = Rig();
            Camera cam = CCameraProxy.GetMainCamera();
            Assert.Same(root.GetComponentInChildren<Camera>(), cam);
            Assert.Equal((45f, 0.5f, 500f), (cam.fieldOfView, cam.nearClipPlane, cam.farClipPlane));
            Assert.Equal(10f, CCameraProxy.GetCameraCommDistance());

            // Flash: at once at pitch 30 over the hero's head, 8 back.
            CCameraProxy.SetFollow(hero, new Vector2(30, 0), 8);
            Near(new Vector3(1, 1.5f + 4, 2 - 6.9282f), root.position);
            // Looking down 30 degrees, forward is (0, -sin 30, cos 30) = (0, -0.5, 0.866).
            Near(new Vector3(0, -0.5f, 0.866f), root.rotation * Vector3.forward);

            // Without flash nothing moves until the Follow state eases the root over frames.
            CCameraProxy.SetFollow(hero, new Vector2(0, 90), 8, false);
            Near(new Vector3(1, 5.5f, -4.9282f), root.position);
            // The Follow target is yaw 90 at distance 8: (0, 0, -8) turned 90 degrees is (-8, 0,
            // 0), giving (-7, 1.5, 2). From (1, 5.5, -4.93) the gap is sqrt(64 + 16 + 48), about
            // 11.31.
            CCameraProxy.ChangeState((int)CamState.Follow, CCameraProxy.CreateFollowArgs(1));
            Frames(1);
            // A tenth of the 11.3 gap (deltaTime 0.02 * lerpSpeed 5) closes in one frame.
            Assert.Equal(10.18f, (root.position - new Vector3(-7, 1.5f, 2)).magnitude, 0.01f);
            // Shrinking by a tenth each frame, the gap left after 200 frames is far under the 0.01
            // tolerance.
            Frames(200);
            Near(new Vector3(-7, 1.5f, 2), root.position);

            // SetCameraTarget turns and zooms (clamped to MaxDis 20) round the host; its position argument is not used.
            CCameraProxy.SetCameraTarget(new Vector3(50, 50, 50), new Vector2(0, 180), 35);
            Frames(200);
            Near(new Vector3(1, 1.5f, 22), root.position);
            Near(Vector3.back, root.rotation * Vector3.forward);
        }

        [Fact]
        public void FocusRotatesOnDragAndTurnsByItselfAfterWaitTime()
        {
            var hero = Rig();
            // The pose starts at pitch 20, yaw 0, distance 10; of the Focus args, 0.09 is the wait
            // time and 2 the rotateSpeed used below.
            CCameraProxy.SetCameraTarget(Vector3.zero, new Vector2(20, 0), 10);
            CCameraProxy.ChangeState((int)CamState.Focus, CCameraProxy.CreateFocusArgs(0.09f, 1, 2));
            // One finger: yaw += 1 * rotateSpeed 2 * 200 * 0.02, pitch -= 0.5 * 2 * 120 * 0.02; live input sets the pose at once.
            CCameraProxy.SetDragData(1, 0.5f, 1, 0);
            // The second call, with 2 as its third argument, changes neither angle: 8 = 1 * 2 * 4
            // and 17.6 = 20 - 2.4 both come from the first call.
            CCameraProxy.SetDragData(5, 5, 2, 0);
            Angles(8f, 17.6f);
            Frames(1);
            Near(Pose(hero, 17.6f, 8, 10), root.position);
            // Idle past WaitTime (0.09 s from the drag): yaw turns by 1 * 200 * 0.02 a frame.
            Frames(3);
            Assert.Equal(8f, CameraCommData.XCurrentAngle, 0.01f);
            Frames(2);
            Assert.Equal(16f, CameraCommData.XCurrentAngle, 0.01f);
            // Release adds its delta without rotateSpeed, restarts the wait and eases.
            CCameraProxy.SetDragEnd(1, 0, 1, 0);
            Assert.Equal(20f, CameraCommData.XCurrentAngle, 0.01f);
            Frames(4);
            Assert.Equal(20f, CameraCommData.XCurrentAngle, 0.01f);
            Assert.True((Pose(hero, 17.6f, 20, 10) - root.position).magnitude > 0.1f);
            // Left: input is dropped and the root stays.
            CCameraProxy.ExitCurState();
            var at = root.position;
            CCameraProxy.SetDragData(1, 0, 1, 0);
            Frames(20);
            Assert.Equal(20f, CameraCommData.XCurrentAngle, 0.01f);
            Near(at, root.position);
        }

        [Fact]
        public void FreeTurnsOnButtonOneAndMovesTheNamedObjectOtherwise()
        {
            var hero = Rig();
            var target = new GameObject("FreeTarget").transform;
            CCameraProxy.SetCameraTarget(Vector3.zero, new Vector2(0, 90), 10);
            // Pose pitch 0, yaw 90; the Free args give moveSpeed 2, rotateSpeed 3 and the name of
            // the object to move.
            CCameraProxy.ChangeState((int)CamState.Free, CCameraProxy.CreateFreeArgs(2, 3, "FreeTarget"));
            // Button 1 turns yaw only: 1 * 3 * 200 * 0.02.
            CCameraProxy.SetDragData(1, 1, 1, 0, 1);
            Angles(102f, 0f);
            // Other drags move the object in the view plane: (-1, -0.5) * moveSpeed 2 * 0.02.
            CCameraProxy.SetDragData(1, 0.5f, 1, 0);
            // The move is made in view space, so it is turned by the yaw of 102 into world space;
            // the target started at the origin.
            Near(Quaternion.Euler(0, 102, 0) * new Vector3(-0.04f, -0.02f, 0), target.position, 0.001f);
            // Twist turns yaw: 0.5 * 3 * 200 * 0.02.
            CCameraProxy.SetTwistData(0.5f);
            // The twist adds 6 (102 + 6 = 108), and 300 frames let the root settle at that pose.
            Frames(300);
            Near(Pose(hero, 0, 108, 10), root.position);
        }

        [Fact]
        public void CommonPansTheNamedObjectWithinTheLimitAreaAndRotatesOtherwise()
        {
            var hero = Rig();
            var target = new GameObject("CommonTarget").transform;
            target.position = new Vector3(0, 3, 0);
            // The Common args give moveSpeed 2 and rotateSpeed 3; the limit area bounds the
            // target's x and z to -1..1.
            CCameraProxy.ChangeState((int)CamState.Common, CCameraProxy.CreateCommonArgs(2, 3, "CommonTarget"));
            CCameraProxy.SetDragLimitArea(-1, 1, -1, 1);
            // Button 1 pans level against the drag: (-x, 0, -y) * moveSpeed 2 * 0.02, then x and z are clamped.
            CCameraProxy.SetDragData(1, -2, 1, 0, 1);
            // (1, -2) becomes (-1, 0, 2) * 0.04 = (-0.04, 0, 0.08), added to (0, 3, 0) and inside
            // the area.
            Near(new Vector3(-0.04f, 3, 0.08f), target.position, 0.001f);
            // x would move by 4 and is clamped to 1; the swipe pushes z past -1 and is clamped
            // there too, while y stays 3.
            CCameraProxy.SetDragData(-100, 0, 1, 0, 1);
            CCameraProxy.SetSwipeData(0, 100);
            Near(new Vector3(1, 3, -1), target.position, 0.001f);
            // Other drags rotate: 1 * 3 * 200 * 0.02; release adds its delta without rotateSpeed.
            CCameraProxy.SetDragData(1, 0, 1, 0);
            CCameraProxy.SetDragEnd(1, 0, 1, 0);
            // 12 from the drag plus 4 from the release gives 16.
            Assert.Equal(16f, CameraCommData.XCurrentAngle, 0.01f);
            Frames(300);
            Near(Pose(hero, 0, 16, 10), root.position);
            // Rotating leaves the clamped target where it was.
            Near(new Vector3(1, 3, -1), target.position, 0.001f);
        }

        [Fact]
        public void FollowRotatesOnAnyDrag()
        {
            var hero = Rig();
            CCameraProxy.ChangeState((int)CamState.Follow, CCameraProxy.CreateFollowArgs(0.5f));
            // With a speed of 0.5, yaw is 1 * 0.5 * 200 * 0.02 = 2 and pitch is 0 + 1 * 0.5 * 120
            // * 0.02 = 1.2. Two fingers and button 1 still rotate in Follow.
            CCameraProxy.SetDragData(1, -1, 2, 0, 1);
            Angles(2f, 1.2f);
            // The hero moves after the drag, and the root follows it to the new pose.
            hero.position = new Vector3(5, 0, 5);
            Frames(300);
            Near(Pose(hero, 1.2f, 2, 10), root.position);
        }

        [Fact]
        public void ZoomAndLimitsClampAndTheRigFollowsThem()
        {
            var hero = Rig(2, 20);
            CCameraProxy.ChangeState((int)CamState.Common, CCameraProxy.CreateCommonArgs(1, 1, "none"));
            // Zoom adds to the distance and clamps it to 2..20: 10 - 3 = 7; 7 + 100 gives 20, and
            // 20 - 4 = 16; 16 - 100 gives 2.
            CCameraProxy.ReCalcCameraDistance(-3);
            Assert.Equal(7f, CCameraProxy.GetCameraCommDistance());
            CCameraProxy.ReCalcCameraDistance(100);
            CCameraProxy.ReCalcCameraDistance(-4);
            Assert.Equal(16f, CCameraProxy.GetCameraCommDistance());
            CCameraProxy.ReCalcCameraDistance(-100);
            Assert.Equal(2f, CCameraProxy.GetCameraCommDistance());
            // New limits re-clamp the distance at once; angle limits apply to the next pitch.
            CCameraProxy.SetDistanceLimit(8, 12);
            Assert.Equal(8f, CCameraProxy.GetCameraCommDistance());
            CCameraProxy.SetAngleLimit(-10, 40);
            // With both speeds at 1, yaw is 5 * 4 = 20 and pitch is 0 + 20 * 2.4 = 48, clamped to
            // 40. The next call gives 40 - 30 * 2.4 = -32, clamped to -10.
            CCameraProxy.ChangeCamRotate(5, -20);
            Angles(20f, 40f);
            CCameraProxy.ChangeCamRotate(0, 30);
            Assert.Equal(-10f, CameraCommData.YCurrentAngle);
            // A height of 3 replaces Rig's 1.5 in the pose the root settles at.
            CCameraProxy.SetYOffset(3);
            Frames(300);
            Near(Pose(hero, -10, 20, 8, 3), root.position);

            Camera cam = CCameraProxy.GetMainCamera();
            // SetIsCircle clears and sets bit 16 of the camera's event mask.
            CCameraProxy.SetIsCircle(false);
            Assert.Equal(0, cam.eventMask & 16);
            CCameraProxy.SetIsCircle(true);
            Assert.Equal(16, cam.eventMask & 16);
            CCameraProxy.SetFarClipPlane(300);
            CCameraProxy.SetCameraEnabled(false);
            Assert.Equal((300f, false), (cam.farClipPlane, cam.enabled));
        }

        [Fact]
        public void CallsBeforeInitWrongArgsAndMissingHostAreContained()
        {
            // Before Init the pass-throughs and Boot's LateUpdate do nothing.
            CCameraProxy.ChangeState((int)CamState.Follow, CCameraProxy.CreateFollowArgs(1));
            CCameraProxy.SetDragData(1, 1, 1, 0);
            CCameraProxy.SetIsCircle(true);
            Frames(2);
            Assert.Null(CCameraProxy.GetMainCamera());
            Assert.Equal(0f, CameraCommData.XCurrentAngle);

            Rig();
            // Args of another state's type throw; a state with no instance throws and leaves none, so input is dropped.
            CCameraProxy.ChangeState((int)CamState.Focus, CCameraProxy.CreateFocusArgs(1, 1, 1));
            Assert.Throws<NullReferenceException>(() => CCameraProxy.ChangeState((int)CamState.Follow, CCameraProxy.CreateFocusArgs(1, 1, 1)));
            Assert.Throws<KeyNotFoundException>(() => CCameraProxy.ChangeState((int)CamState.DragMove, null));
            CCameraProxy.SetDragData(1, 1, 1, 0);
            Assert.Equal(0f, CameraCommData.XCurrentAngle);

            // Pitch is clamped after one 360 shift; without a host the rig logs and circles the origin.
            CCameraProxy.SetFollow(null, new Vector2(370, 0), 10, false);
            Assert.Equal(10f, CameraCommData.YCurrentAngle, 0.001f);
            // -400 is shifted once to -40, which lies inside the pitch limit, so it stands.
            CCameraProxy.SetCameraTarget(Vector3.zero, new Vector2(-400, 30), 10);
            Assert.Equal(-40f, CameraCommData.YCurrentAngle, 0.001f);
            var errors = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += onLog;
            try
            {
                // With flash and no host, the rig is placed round the origin at once: pitch 0, yaw
                // 0, distance 10 gives (0, 0, -10), and the logged error names the missing host.
                CCameraProxy.SetFollow(null, new Vector2(0, 0), 10);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            Assert.Contains("CameraCommData->Host has not init!", errors);
            Near(new Vector3(0, 0, -10), root.position);
        }

        /// <summary>Starts LuaEngine the program's way; launch is marked loaded so that require needs no resource manager.</summary>
        static XLua.LuaEnv StartLua(string chunk)
        {
            // The chunk runs before LuaEngine.Start, so the tables it defines, such as
            // LCameraManager or TouchProxy_OnCSEvent, exist when the engine starts.
            AlteZoLuaEnvironment.LuaEnv.DoString("package.loaded.launch = true\nfunction GameMain_Exit() end\n" + chunk);
            LuaEngine.Instance.Start();
            return LuaEngine.Instance.GetEnv();
        }

        [Fact]
        public void StateOverCallsLuaCurStateOver()
        {
            var env = StartLua("over = 0\nLCameraManager = { CurStateOver = function() over = over + 1 end }");
            Rig();
            var machine = new CCameraStateMachine(root, 0);
            // Switching states and leaving with false call nothing in Lua. Only ExitCurState(true)
            // on a live state calls CurStateOver, so the second call, made when the state is
            // already None, leaves over at 1.
            machine.ChangeState(CamState.Focus, CCameraProxy.CreateFocusArgs(1, 0, 1));
            machine.ChangeState(CamState.Follow, CCameraProxy.CreateFollowArgs(1));
            machine.ExitCurState(false);
            Assert.Equal(0L, env.Global.Get<long>("over"));
            machine.ChangeState(CamState.Free, CCameraProxy.CreateFreeArgs(1, 1, "x"));
            Assert.Equal(CamState.Free, machine.GetCurState());
            machine.ExitCurState(true);
            machine.ExitCurState(true);
            Assert.Equal((1L, CamState.None), (env.Global.Get<long>("over"), machine.GetCurState()));
        }

        static Touch T(int id, float x, float y, TouchPhase phase)
        {
            return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
        }

        static void Touches(params Touch[] touches)
        {
            // Touches are set and then one frame runs, so the host's Update hands them to
            // EasyTouch.
            Input.SetTouches(touches);
            EngineLoop.RunFrame();
        }

        [Fact]
        public void GesturesReachLuaTouchProxyWithTheirValues()
        {
            // Each event appends its name, finger count, x, and deltaPinch + twistAngle, so pinch
            // and twist sizes show in the last field.
            var env = StartLua(@"log = ''
function TouchProxy_OnCSEvent(name, g)
    log = log .. string.format('%s %d %g %g;', name, g.touchCount, g.position.x, g.deltaPinch + g.twistAngle)
end");
            var gameMain = new GameObject("GameMain");
            var easyTouch = gameMain.AddComponent<EasyTouch>();
            EasyTouchController.Instance.InitEasyTouch(gameMain);
            Assert.True(EasyTouchController.Instance.GetEnableSimulation());
            // take reads the log and clears it, so each block checks only its own events.
            Func<string> take = () => { var l = env.Global.Get<string>("log"); env.Global.Set("log", ""); return l; };

            // Tap, then a second tap within doubleTapTime.
            Touches(T(0, 100, 100, TouchPhase.Began));
            Touches(T(0, 100, 100, TouchPhase.Ended));
            Touches(T(0, 102, 100, TouchPhase.Began));
            Touches(T(0, 102, 100, TouchPhase.Ended));
            // The second press comes one frame after the first release, inside doubleTapTime, so
            // the second release gives OnFingerDoubleTap where the first gave OnFingerTap.
            Assert.Equal("OnFingerDown 1 100 0;OnFingerUp 1 100 0;OnFingerTap 1 100 0;"
                + "OnFingerDown 1 102 0;OnFingerUp 1 102 0;OnFingerDoubleTap 1 102 0;", take());
            // Drag.
            Touches(T(0, 100, 100, TouchPhase.Began));
            Touches(T(0, 200, 100, TouchPhase.Moved));
            Touches(T(0, 300, 100, TouchPhase.Moved));
            Touches(T(0, 300, 100, TouchPhase.Ended));
            // OnFingerDown repeats on every frame the finger is down; the first move starts the
            // drag and the second is reported as OnDrag.
            Assert.Equal("OnFingerDown 1 100 0;OnFingerDown 1 200 0;OnDragStart 1 200 0;OnFingerDown 1 300 0;OnDrag 1 300 0;"
                + "OnDragEnd 1 300 0;OnFingerUp 1 300 0;", take());
            // Two fingers: pinch out and in, a quarter twist about the centre, a swipe, then both up.
            Touches(T(0, 100, 500, TouchPhase.Began), T(1, 300, 500, TouchPhase.Began));
            Touches(T(0, 50, 500, TouchPhase.Moved), T(1, 350, 500, TouchPhase.Moved));
            Touches(T(0, 100, 500, TouchPhase.Moved), T(1, 300, 500, TouchPhase.Moved));
            // The fingers then stand at y 400 and 600 on one vertical line through (200, 500): a
            // quarter turn, logged as twist 90.
            Touches(T(0, 200, 400, TouchPhase.Moved), T(1, 200, 600, TouchPhase.Moved));
            // Both move up 50 a frame together, giving the two-finger swipe start and then the
            // swipe. Lifting both fingers ends the twist and the swipe before OnTouchUp2Fingers.
            Touches(T(0, 200, 450, TouchPhase.Moved), T(1, 200, 650, TouchPhase.Moved));
            Touches(T(0, 200, 500, TouchPhase.Moved), T(1, 200, 700, TouchPhase.Moved));
            Touches(T(0, 200, 500, TouchPhase.Ended), T(1, 200, 700, TouchPhase.Ended));
            Assert.Equal("OnTouchDown2Fingers 2 200 0;OnTouchDown2Fingers 2 200 0;OnPinchOut 2 200 100;"
                + "OnTouchDown2Fingers 2 200 0;OnPinchIn 2 200 100;OnTouchDown2Fingers 2 200 0;OnTwist 2 200 90;"
                + "OnTouchDown2Fingers 2 200 0;OnSwipeStart2Fingers 2 200 0;OnTouchDown2Fingers 2 200 0;OnSwipe2Fingers 2 200 0;"
                + "OnTwistEnd 2 200 0;OnSwipeEnd2Fingers 2 200 0;OnTouchUp2Fingers 2 200 0;", take());
            // Mouse simulation: a left click is one finger.
            Input.SetMouse(new Vector3(40, 60, 0), 1);
            EngineLoop.RunFrame();
            Input.SetMouse(new Vector3(40, 60, 0), 0);
            EngineLoop.RunFrame();
            Assert.Equal("OnFingerDown 1 40 0;OnFingerUp 1 40 0;OnFingerTap 1 40 0;", take());

            // Disposed: unsubscribed, EasyTouch's events no longer reach Lua.
            Singleton<EasyTouchController>.DestroyInstance();
            Touches(T(0, 100, 100, TouchPhase.Began));
            easyTouch.Tick();
            Assert.Equal("", take());
        }
    }
}
