using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Editor checks on objects that scripts bind to.
/// </summary>
public static class DebugGameHelper
{
    /// <summary>
    /// A click listener needs a Button on its object; warns when there is none.
    /// </summary>
    public static void CheckUI(GameObject go)
    {
        if (go != null && go.GetComponent<Button>() == null)
            Debug.LogWarning("CheckUI: " + go.name + " has no Button to click");
    }
}
