/*
 * Two serializable attribute types that pair a name with a GameObject; the click variant adds
 * audio and animation flags, both true by default.
 */
using System;
using UnityEngine;
using Cinemachine;
using XLua;

[Serializable]
public class RegisterObjectOnView : PropertyAttribute
{
    public string m_name;
    public UnityEngine.GameObject m_gameobject;

    public RegisterObjectOnView()
    {
    }

}

[Serializable]
public class RegisterObjectClickOnView : PropertyAttribute
{
    public string m_name;
    public UnityEngine.GameObject m_gameobject;
    public bool m_playaudio = true;
    public bool m_ani = true;
    public RegisterObjectClickOnView()
    {
    }


}
