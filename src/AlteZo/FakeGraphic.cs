/*
 * A UI Graphic whose rebuild and vertex/material dirty-marking overrides are empty, so those calls
 * do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
namespace AlteZo
{
    public class FakeGraphic : Graphic
    {
        public override void Rebuild(CanvasUpdate update)
        {

        }
        public override void SetVerticesDirty()
        {

        }

        public override void SetMaterialDirty()
        {
        }
    }
}
