// Stand-in for the Unity engine, not the engine itself: sphere physics, renderers, sound and UI text.
// The screen and the speakers are text lines (see Engine.log).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Velocity moves the body each frame with no gravity or other forces, unlike Unity, where a
    /// Rigidbody falls under gravity by default.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    // A sphere of the given radius around its object's position.
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>
        /// Unity's Collider has no radius; here every collider is a sphere of this size.
        /// </summary>
        public float radius = 0.5f;
    }

    public class Collision
    {
        public Collider collider;
    }

    public class Material : Object
    {
        public Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(string name)
        {
            this.name = name;
        }

        public void SetFloat(string property, float value) => floats[property] = value;
    }

    public static class Shader
    {
        public static Dictionary<string, float> globals = new Dictionary<string, float>();

        public static void SetGlobalFloat(string property, float value) => globals[property] = value;
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        Material shown;

        // A change from one material to another is shown.
        public Material material
        {
            get => shown;
            set
            {
                if (shown != null && value != shown)
                {
                    Engine.log(gameObject.path + " material " + value.name);
                }
                shown = value;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Engine.log("sound: " + gameObject.path);

        public void PlayDelayed(float delay) => Engine.startRoutine(this, playAfter(delay));

        IEnumerator playAfter(float delay)
        {
            yield return new WaitForSeconds(delay);
            Play();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.log(message.ToString());
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        string shown;

        public string text
        {
            get => shown;
            set
            {
                if (value != shown)
                {
                    Engine.log(gameObject.path + ": " + value);
                }
                shown = value;
            }
        }
    }
}

namespace UnityEngine.Events
{
}
