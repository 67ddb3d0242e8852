-- The plainest launch script the C# side needs: the global callbacks it calls and one wrapped type.
local Logger = CS.AlteZo.Logger
local frames = 0

function GameMain_Update()
    frames = frames + 1
end

function GameMain_LateUpdate()
end

function GameMain_Exit()
    Logger.Info("launch: exit after " .. frames .. " frames")
end

function TouchProxy_OnCSEvent(fingerType, gesture)
    Logger.Info("launch: " .. fingerType .. " at " .. tostring(gesture.position))
end

function GlobalHandleNetworkEvent(ev, opcode, data)
    Logger.Info("launch: network event " .. ev .. ", opcode " .. opcode)
end

Logger.Info("launch: Lua is running; CS.AlteZo.LoadType.Sprite is " .. tostring(CS.AlteZo.LoadType.Sprite))
CS.AlteZo.EasyTouchController.Instance:InitEasyTouch(CS.UnityEngine.GameObject.Find("Root"))
CS.AlteZo.GamePrecedure.Instance:RemoveSplash()
