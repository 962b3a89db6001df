// Stand-in for the Unity engine's platform services: Input, Screen, Application, Resources,
// PlayerPrefs and the immediate-mode GUI. The host sets the input, the screen and the platform.
using System.Collections.Generic;

namespace UnityEngine {

	public enum KeyCode { Escape, RightArrow, LeftArrow, UpArrow, DownArrow }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum RuntimePlatform { LinuxPlayer, Android }

	public enum TextAnchor { MiddleCenter, MiddleRight }

	public enum FontStyle { Normal }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input {
		public static Vector3 mousePosition;

		public static bool GetKey(KeyCode key) { return Engine.keys.Contains(key); }

		// True in the frame after the key was let go.
		public static bool GetKeyUp(KeyCode key) { return Engine.keysBefore.Contains(key) && !Engine.keys.Contains(key); }

		public static int touchCount { get { return Engine.touches.Count; } }

		public static Touch GetTouch(int index) { return Engine.touches[index]; }
	}

	public static class Screen {
		public static int width = 480;
		public static int height = 800;
	}

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string loadedLevelName;

		// The level replaces the scene at the end of the frame.
		public static void LoadLevel(string name) { Engine.levelToLoad = name; }

		public static void Quit() {
			Debug.Log("Application.Quit");
			Engine.quit = true;
		}
	}

	public static class Resources {
		// What the host registered under that path, or null.
		public static Object Load(string path) {
			Engine.resources.TryGetValue(path, out Object asset);
			return asset;
		}
	}

	// Kept in memory for the run.
	public static class PlayerPrefs {
		internal static Dictionary<string, int> values = new Dictionary<string, int>();

		public static int GetInt(string key) { return values.TryGetValue(key, out int v) ? v : 0; }

		public static void SetInt(string key, int value) { values[key] = value; }
	}

	public class GUIStyleState {
		public Color textColor;
	}

	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUISkin {
		GUIStyle label = new GUIStyle();

		public GUIStyle GetStyle(string name) { return label; }
	}

	// A label drawn in OnGUI is printed when its text at that place appears, changes or goes.
	public static class GUI {
		public static GUISkin skin = new GUISkin();

		public static void Label(Rect position, string text, GUIStyle style) { Engine.labels[position] = text; }
	}
}
