/*
 * Creates scene objects at a local position under an optional parent, and attaches tk2d sprites,
 * texts, buttons and cameras to them, with every helper building on Obj. Fill then uses reflection
 * to give a MonoBehaviour's empty public fields new child objects, components or placeholder audio
 * clips.
 */
using System;
using System.Reflection;
using UnityEngine;

// Scene-building helpers for the host's scene builders.
public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		// The parent is set before localPosition, so x and y are offsets from the parent; with no
		// parent they are world coordinates.
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	public static T Comp<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
	{
		return Obj(name, parent, x, y).AddComponent<T>();
	}

	/// <summary>An orthographic camera looking at (x, 0).</summary>
	public static Camera Cam(string name = "Camera", float x = 0)
	{
		Camera cam = Comp<Camera>(name);
		// At z -10 the camera sits in front of the z 0 plane, which is where Obj places
		// everything.
		cam.transform.position = new Vector3(x, 0, -10);
		return cam;
	}

	public static GameObject Off(GameObject go) { go.SetActive(false); return go; }

	public static tk2dTextMesh Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
	{
		tk2dTextMesh t = Comp<tk2dTextMesh>(name, parent, x, y);
		t.text = text;
		return t;
	}

	public static tk2dSprite Sprite(string name, Transform parent, string sprite = "", float x = 0, float y = 0)
	{
		tk2dSprite s = Comp<tk2dSprite>(name, parent, x, y);
		s.spriteName = sprite;
		return s;
	}

	public static tk2dButton Button(string name, Transform parent, GameObject target, string message)
	{
		tk2dButton b = Comp<tk2dButton>(name, parent);
		b.targetObject = target;
		b.messageName = message;
		return b;
	}

	/// <summary>
	/// The generic AddComponent&lt;T&gt;() definition, closed over each field's type in Fill.
	/// </summary>
	static readonly MethodInfo addGeneric = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

	public static void Fill(MonoBehaviour mb)
	{
		foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			object cur = f.GetValue(mb);
			// A field is refilled only when it is null or holds a destroyed UnityEngine.Object,
			// which is false as a bool. Field types not listed below are left untouched.
			if (cur != null && !(cur is UnityEngine.Object && !(UnityEngine.Object)cur)) continue;
			// Each filled field gets a new child named after the field; for example, a
			// ParticleSystem field named sparkles gets a child object "sparkles" carrying a
			// ParticleSystem.
			if (t == typeof(GameObject)) f.SetValue(mb, Obj(f.Name, mb.transform));
			else if (t == typeof(Transform)) f.SetValue(mb, Obj(f.Name, mb.transform).transform);
			else if (t == typeof(tk2dSprite) || t == typeof(tk2dTextMesh) || t == typeof(tk2dSlicedSprite)
				|| t == typeof(ParticleSystem) || t == typeof(Renderer))
				f.SetValue(mb, addGeneric.MakeGenericMethod(t).Invoke(Obj(f.Name, mb.transform), null));
			else if (t == typeof(AudioClip)) f.SetValue(mb, new AudioClip(f.Name, 1f));
		}
	}
}
