// Plain stand-in for the Unity engine: the event system's raycast against Selectables' screen-space boxes.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        // The first active, enabled EventSystem.
        public static EventSystem current
        {
            get
            {
                foreach (var go in Engine.All())
                    if (go.GetComponent<EventSystem>() is EventSystem e && e.isActiveAndEnabled) return e;
                return null;
            }
        }

        // A result for each active, enabled Selectable whose RectTransform box (centred on its position, sizeDelta
        // times its scale, in screen pixels) holds the pointer position; in hierarchy order.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var p = eventData.position;
            foreach (var go in Engine.All())
                if (go.GetComponent<Selectable>() is Selectable s && s.isActiveAndEnabled && go.transform is RectTransform rt)
                {
                    var c = rt.position;
                    var s3 = rt.lossyScale;
                    if (System.Math.Abs(p.x - c.x) <= System.Math.Abs(rt.sizeDelta.x * s3.x) / 2 && System.Math.Abs(p.y - c.y) <= System.Math.Abs(rt.sizeDelta.y * s3.y) / 2)
                        raycastResults.Add(new RaycastResult { gameObject = go });
                }
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
