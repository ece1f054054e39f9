// Stand-in for the Unity engine, not the engine itself: only the members src/ calls and what host/ needs to
// run them, with a loop of 60 frames a second, coroutines, a 2D camera, taps and PlayerPrefs in a text file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public class Object {
    public string name;

    /// <summary>
    /// The rotation argument is ignored. The copy is also always active, whereas Unity gives a
    /// clone the original's rotation and active state.
    /// </summary>
    public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
      var copy = new GameObject (original.name + "(Clone)");
      copy.transform.position = position;
      foreach (var component in original.components) copy.Add (component.Copy ());
      return copy;
    }

    /// <summary>
    /// Removes the object at once; Unity destroys it only at the end of the current frame.
    /// </summary>
    public static void Destroy (GameObject obj) => Engine.objects.Remove (obj);

    public static void DontDestroyOnLoad (Object target) => Engine.kept.Add ((target as Component)?.gameObject ?? (GameObject) target);
  }

  public class GameObject : Object {
    internal List<Component> components = new ();
    public bool activeSelf = true;
    public Transform transform = new ();

    // A prefab is made with inScene false: it is kept out of the scene and only copied.
    public GameObject (string name, bool inScene = true) {
      this.name = name;
      if (inScene) Engine.objects.Add (this);
    }

    public static GameObject Find (string name) => Engine.objects.FirstOrDefault (o => o.activeSelf && o.name == name);

    public T AddComponent<T> () where T : Component, new () => (T) Add (new T ());

    internal Component Add (Component component) {
      component.gameObject = this;
      components.Add (component);
      return component;
    }

    public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

    public void SetActive (bool value) => activeSelf = value;

    public void SendMessage (string methodName, object value) {
      // Finds only public methods and does nothing when no component has one. Unity also calls
      // non-public methods and, by default, logs an error when no component has a receiver.
      foreach (var component in components) component.GetType ().GetMethod (methodName)?.Invoke (component, new[] { value });
    }

    internal bool live => activeSelf && Engine.objects.Contains (this);
  }

  public class Component : Object {
    public GameObject gameObject;
    public Transform transform => gameObject.transform;

    public T GetComponent<T> () => gameObject.GetComponent<T> ();

    public T[] GetComponents<T> () => gameObject.components.OfType<T> ().ToArray ();

    internal virtual Component Copy () => (Component) MemberwiseClone ();
  }

  public class MonoBehaviour : Component {
    internal bool started;

    public static void print (object message) => Console.WriteLine (message);

    public void StartCoroutine (string methodName) => Engine.StartRoutine (this, methodName, (IEnumerator) Call (methodName));

    public void StartCoroutine (IEnumerator routine) => Engine.StartRoutine (this, null, routine);

    public void StopCoroutine (string methodName) {
      foreach (var routine in Engine.routines) if (routine.owner == this && routine.name == methodName) routine.done = true;
    }

    internal object Call (string methodName) =>
      GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
  }

  public class Transform {
    public Vector3 position;

    public void Translate (Vector3 translation) =>
      position = new (position.x + translation.x, position.y + translation.y, position.z + translation.z);
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3 (float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public override string ToString () => FormattableString.Invariant ($"({x:F1}, {y:F1}, {z:F1})");
  }

  public struct Vector2 {
    public float x, y;

    public static implicit operator Vector2 (Vector3 v) => new Vector2 { x = v.x, y = v.y };
  }

  public struct Quaternion {
    public static Quaternion identity;
  }

  // An orthographic camera at z = -10, 10 world units high over the screen, origin at the centre.
  public class Camera {
    public static readonly Camera main = new ();
    const float z = -10, pixelsPerUnit = Screen.height / 10f;

    public int pixelWidth => Screen.width;

    public Vector3 WorldToScreenPoint (Vector3 p) =>
      new (p.x * pixelsPerUnit + Screen.width / 2f, p.y * pixelsPerUnit + Screen.height / 2f, p.z - z);

    public Vector3 ScreenToWorldPoint (Vector3 p) =>
      new ((p.x - Screen.width / 2f) / pixelsPerUnit, (p.y - Screen.height / 2f) / pixelsPerUnit, p.z + z);
  }

  public static class Screen {
    public const int width = 800, height = 600;
  }

  public static class Input {
    internal static bool tapped;
    public static Vector3 mousePosition;

    public static bool GetButtonDown (string buttonName) => tapped && buttonName == "Fire1";
  }

  public static class Debug {
    public static void Log (object message) => Console.WriteLine (message);
  }

  public class WaitForSeconds {
    internal float seconds;

    public WaitForSeconds (float seconds) => this.seconds = seconds;
  }

  public class Animator : Component {
    Dictionary<string, bool> bools = new ();
    StateMachineBehaviour state;
    string when;
    int frames, waited;
    bool entered;

    public bool GetBool (string name) => bools.GetValueOrDefault (name);

    public void SetBool (string name, bool value) => bools[name] = value;

    // Stands in for the controller asset: the state is entered `after` seconds once the bool `when` is set,
    // or, with no bool, once that long after the object is made.
    public void AddState (StateMachineBehaviour state, float after, string when = null) {
      this.state = state;
      this.when = when;
      frames = Engine.Frames (after);
    }

    internal void Step () {
      if (when == null ? entered : !GetBool (when)) {
        waited = 0;
      } else if (++waited >= frames) {
        waited = 0;
        entered = true;
        state.OnStateEnter (this, new AnimatorStateInfo (), 0);
      }
    }

    internal override Component Copy () {
      var copy = (Animator) base.Copy ();
      copy.bools = new (bools);
      return copy;
    }
  }

  public abstract class StateMachineBehaviour {
    public virtual void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
  }

  public struct AnimatorStateInfo { }

  public class SpriteRenderer : Component {
    public bool flipX;
  }

  public class AudioClip : Object { }

  // Stands in for the speaker: each sound is printed by its clip's name.
  public class AudioSource : Component {
    public AudioClip clip;

    public void PlayOneShot (AudioClip clip) => Console.WriteLine ("sound: " + clip.name);
  }

  public static class PlayerPrefs {
    const string file = "PlayerPrefs.txt";

    /// <summary>
    /// Unlike Unity, which uses platform storage, the prefs are read from the text file on every
    /// call.
    /// </summary>
    static Dictionary<string, string> Read () =>
      File.Exists (file) ? File.ReadAllLines (file).Select (l => l.Split ('=', 2)).ToDictionary (p => p[0], p => p[1]) : new ();

    public static string GetString (string key, string defaultValue = "") => Read ().GetValueOrDefault (key, defaultValue);

    public static void SetString (string key, string value) {
      var prefs = Read ();
      prefs[key] = value;
      // Each SetString writes the file immediately; Unity writes prefs only on PlayerPrefs.Save or
      // when the application quits.
      File.WriteAllLines (file, prefs.Select (p => p.Key + "=" + p.Value));
    }
  }

  // Not a Unity type: the engine's frame loop, run by host/ and the tests.
  public static class Engine {
    public static List<GameObject> objects = new ();
    internal static List<GameObject> kept = new ();
    internal static List<Routine> routines = new ();
    static int frame;

    public static int Frames (float seconds) => (int) Math.Round (seconds * 60);

    public static void Reset () {
      objects.Clear ();
      kept.Clear ();
      routines.Clear ();
      SceneManager.loaded = SceneManager.pending = -1;
    }

    public static void Run (float seconds) {
      for (int i = Frames (seconds); i > 0; i--) Frame ();
    }

    public static void Tap (float x, float y) {
      Input.mousePosition = new Vector3 (x, y, 0);
      Input.tapped = true;
      Frame ();
      Input.tapped = false;
    }

    public static void Frame () {
      frame++;
      if (SceneManager.pending >= 0) {
        objects.RemoveAll (o => !kept.Contains (o));
        SceneManager.loaded = SceneManager.pending;
        SceneManager.pending = -1;
        SceneManager.scenes[SceneManager.loaded] ();
      }
      foreach (var script in Scripts ()) {
        if (!script.started && script.gameObject.live) {
          script.started = true;
          script.Call ("Start");
        }
      }
      foreach (var script in Scripts ()) if (script.started && script.gameObject.live) script.Call ("Update");
      foreach (var o in objects.ToList ()) if (o.live) o.GetComponent<Animator> ()?.Step ();
      foreach (var routine in routines.ToList ()) {
        if (!routine.done && routine.owner.gameObject.live && frame >= routine.resume) Step (routine);
      }
      routines.RemoveAll (r => r.done || !objects.Contains (r.owner.gameObject));
    }

    static MonoBehaviour[] Scripts () => objects.SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToArray ();

    internal static void StartRoutine (MonoBehaviour owner, string name, IEnumerator e) {
      var routine = new Routine { owner = owner, name = name, e = e };
      routines.Add (routine);
      Step (routine);
    }

    static void Step (Routine routine) {
      if (!routine.e.MoveNext ()) routine.done = true;
      else routine.resume = frame + (routine.e.Current is WaitForSeconds w ? Frames (w.seconds) : 1);
    }

    internal class Routine {
      public MonoBehaviour owner;
      public string name;
      public IEnumerator e;
      public int resume;
      public bool done;
    }
  }
}

namespace UnityEngine.SceneManagement {
  public static class SceneManager {
    // Not Unity's: the scenes in build order, each laid out by host/, and the one loaded.
    public static Action[] scenes;
    public static int loaded = -1;
    internal static int pending = -1;

    public static void LoadScene (int sceneBuildIndex) => pending = sceneBuildIndex;
  }
}

namespace UnityEngine.UI {
  public class Text : Component {
    public string text;
  }

  public class Toggle : Component {
    public bool isOn;
  }
}
