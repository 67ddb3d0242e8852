/*
 * Turns the object's forward axis toward the main camera, or toward the object named GameCamera
 * when IsNull reports the main camera as missing.
 */
using UnityEngine;

namespace AlteZo
{
    public class FaceToCamera : MonoBehaviour
    {
        public void faceToCam()
        {
            Transform meTran = gameObject.transform;
            Camera cam = Camera.main;
            if (cam.IsNull())
            {
                cam = GameObject.Find("GameCamera").GetComponent<Camera>();
            }
            meTran.LookAt(cam.transform.position);

        }
    }
}
