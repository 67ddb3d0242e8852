/*
 * Adds overlay cameras to the URP camera stack of the camera that Camera.main finds (the first
 * enabled camera tagged MainCamera), or clears that stack. The add methods catch any exception and
 * only log its message, so a failed add never reaches the caller. ClearCameraStack has no such
 * guard.
 */
using UnityEngine;
using AlteZo;
using System;
using UnityEngine.Rendering.Universal;
using System.Collections.Generic;

public class EngineGameHelper
{
    public static void AdditonalCameraStack(Camera camera)
    {
        try
        {
            // With no main camera this lookup throws, and the catch logs the message instead.
            var mainCameraData = Camera.main.GetUniversalAdditionalCameraData();
            mainCameraData.cameraStack.Add(camera);
        }
        catch(Exception exception)
        {
            AlteZo.Logger.LogError(exception.Message);
        }
    }
    public static void AdditonalOneCameraStack(Camera camera)
    {
        try
        {
            var mainCamera = Camera.main;
            if (mainCamera != null)
            {
                var mainCameraData = mainCamera.GetUniversalAdditionalCameraData();
                // Index 0 makes this the first overlay rendered after the base camera, so overlays
                // later in the list draw over it.
                mainCameraData.cameraStack.Insert(0,camera);
                
            }
        }
        catch (Exception exception)
        {
            AlteZo.Logger.LogError(exception.Message);
        }
    }
    public static void AdditonalCameraStack(List<Camera> cameras)
    {
        try
        {
            var mainCamera = Camera.main;
            if (mainCamera != null) {
                var mainCameraData = mainCamera.GetUniversalAdditionalCameraData();
                // A null cameras list throws inside the try and is only logged.
                foreach (var camera in cameras)
                {
                    mainCameraData.cameraStack.Add(camera);
                }
            }
        }
        catch (Exception exception)
        {
            AlteZo.Logger.LogError(exception.Message);
        }
    }
    public static void ClearCameraStack()
    {
        var mainCamera = Camera.main;
        if (mainCamera != null)
        {
            var mainCameraData = mainCamera.GetUniversalAdditionalCameraData();
            mainCameraData.cameraStack.Clear();
        }
    }
}
