// Stand-in for Unity's asset and renderer types (engine not available here): Sprite and AudioClip are named
// handles, SpriteRenderer keeps sprite and color, AudioSource prints the clip it would play (no sound
// device), ScriptableObject, and the inspector attributes the scripts carry.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { _name = name; }
        public static Sprite Create(string name) => new Sprite(name);
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { _name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool enabled = true;
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (clip is null) Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
            else Console.WriteLine($"[sound] {clip.name}");
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
}
