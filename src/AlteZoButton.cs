using UnityEngine.UI;

/// <summary>
/// The game's button type on UI prefabs; clicks go through Button.onClick.
/// </summary>
public class AlteZoButton : Button
{
}
