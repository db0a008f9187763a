// Stand-in for UnityEngine's sound, animation and rendering components (AudioSource, Animation,
// Renderer, MeshRenderer, LineRenderer, TextMesh, ParticleSystem, Canvas), GL and GUI, and the
// Android bridge (AndroidJavaObject/Class: a device with the InstalledPackages setting). Nothing
// plays or draws here: they hold their values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    /// <summary>Unity's legacy Animation: a named set of clips; enumerating it gives their states.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> mStates = new List<AnimationState>();

        /// <summary>The default clip (the first one added unless set).</summary>
        public AnimationClip clip { get; set; }

        public AnimationState this[string name] => mStates.Find(s => s.name == name);

        /// <summary>Adds (or replaces) the state name playing clip; the player sets up clips with it.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            mStates.RemoveAll(s => s.name == newName);
            mStates.Add(new AnimationState { clip = clip, name = newName });
            this.clip ??= clip;
        }

        public AnimationClip GetClip(string name) => this[name]?.clip;
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation) => this[animation] != null;
        public void Stop() { }
        public IEnumerator GetEnumerator() => mStates.GetEnumerator();
    }

    [System.Serializable]
    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        Material mMaterial;

        /// <summary>This renderer's own copy of the shared material, made at first use (as Unity).</summary>
        public Material material
        {
            get
            {
                if (mMaterial == null || mMaterial.owner != this)
                    mMaterial = new Material(mMaterial ?? new Material()) { owner = this };
                return mMaterial;
            }
            set => mMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] mPositions = new Vector3[0];
        public int positionCount { get => mPositions.Length; set => System.Array.Resize(ref mPositions, value); }
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < mPositions.Length; i++) mPositions[i] = positions[i];
        }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public void Play() { isPlaying = true; }
    }

    public class Canvas : Behaviour { }

    /// <summary>Immediate-mode line drawing; there is no renderer, so the calls do nothing.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    /// <summary>Immediate-mode GUI; OnGUI is not called here.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    /// <summary>A Java object of the Android device stand-in: the package manager lists InstalledPackages
    /// (a setting: the apps on the device), moveTaskToBack answers true, other calls return default.</summary>
    public class AndroidJavaObject
    {
        public static List<string> InstalledPackages = new List<string>();
        private object mValue;

        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args)
        {
            object r = methodName switch
            {
                "getPackageManager" => new AndroidJavaObject(methodName),
                "getInstalledPackages" => new AndroidJavaObject(methodName) { mValue = new List<string>(InstalledPackages) },
                "size" => ((List<string>)mValue).Count,
                "get" => new AndroidJavaObject(methodName) { mValue = ((List<string>)mValue)[(int)args[0]] },
                "moveTaskToBack" => true,
                _ => null
            };
            return r is T t ? t : default;
        }
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public T GetStatic<T>(string fieldName) => fieldName == "currentActivity" ? (T)(object)new AndroidJavaObject(fieldName) : default;
        public T Get<T>(string fieldName) => fieldName == "packageName" ? (T)mValue : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
