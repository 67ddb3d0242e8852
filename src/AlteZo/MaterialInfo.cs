/*
 * Serializable pairing of a material name with a Unity Material reference.
 */
using UnityEngine;

namespace AlteZo
{
	[System.Serializable]
	public struct MaterialInfo
	{
		public string MatName;

		public Material MatRes;
	}
}
