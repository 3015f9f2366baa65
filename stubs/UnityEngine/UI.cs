// Stand-in for Unity's UI, EventSystems, Events and Assertions (engine not available here): Image and Text
// keep their values (nothing is drawn), pointer event data and the handler interfaces the scripts
// implement, UnityAction and Assert.IsTrue (the scripts only import those namespaces).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.Events
{
    // Only imported by the scripts; a namespace needs a type to be seen from another assembly.
    public delegate void UnityAction();
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception { public AssertionException(string message) : base(message) { } }

    public static class Assert
    {
        // Only imported by the scripts; a namespace needs a type to be seen from another assembly.
        public static void IsTrue(bool condition, string message = null) { if (!condition) throw new AssertionException(message ?? "Value was False"); }
    }
}
