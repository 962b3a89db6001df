// Stand-in for NGUI's UILabel: a component whose text is printed, led by the object's name,
// whenever it changes.
using UnityEngine;

public class UILabel : MonoBehaviour {
	string mText = "";

	public string text {
		get { return mText; }
		set {
			if (value == mText) return;
			mText = value;
			Debug.Log(gameObject.name + " \"" + value + "\"");
		}
	}
}
