// Substituto (stand-in) do motor Unity, para rodar os scripts do jogo fora do Unity.
// Só os membros que o jogo e o exemplo chamam: sem render, sem física, sem rede.
// A cena é a lista GameObject.cena; AddComponent chama Awake, como o Unity.
// Posições e rotações guardam o valor dado, sem as contas da hierarquia.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;

namespace UnityEngine {

	public class Object {
		public string name;

		/// <summary>
		/// This removes only this object from the scene list, at once, and its children stay
		/// findable. Unity instead destroys the object together with its children after the current
		/// frame's updates.
		/// </summary>
		public static void Destroy (GameObject obj) {
			obj.transform.SetParent (null);
			GameObject.cena.Remove (obj);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}

		public T[] GetComponents<T> () {
			return gameObject.GetComponents<T> ();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
	}

	public class GameObject : Object {
		public static readonly List<GameObject> cena = new List<GameObject> ();
		public string tag;
		public int layer;
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		List<Component> componentes = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			cena.Add (this);
		}

		/// <summary>
		/// This stub also returns inactive objects. Unity's GameObject.Find returns only active
		/// ones.
		/// </summary>
		public static GameObject Find (string name) {
			return cena.Find (g => g.name == name);
		}

		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return cena.Where (g => g.tag == tag).ToArray ();
		}

		public T AddComponent<T> () where T : Component, new () {
			T componente = new T ();
			componente.gameObject = this;
			componentes.Add (componente);
			typeof (T).GetMethod ("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (componente, null);
			return componente;
		}

		public T GetComponent<T> () {
			return componentes.OfType<T> ().FirstOrDefault ();
		}

		public T[] GetComponents<T> () {
			return componentes.OfType<T> ().ToArray ();
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}
	}

	public class Transform : Component, IEnumerable {
		public Vector3 position, localPosition, eulerAngles, localScale = new Vector3 (1, 1, 1);
		public Quaternion rotation;
		Transform pai;
		List<Transform> filhos = new List<Transform> ();

		public void SetParent (Transform parent) {
			pai?.filhos.Remove (this);
			pai = parent;
			parent?.filhos.Add (this);
		}

		public Transform Find (string name) {
			return filhos.Find (f => f.gameObject.name == name);
		}

		public IEnumerator GetEnumerator () {
			return filhos.GetEnumerator ();
		}
	}

	public class Camera : Behaviour {
		/// <summary>
		/// This stub takes the first object tagged MainCamera even when its camera is disabled, and
		/// throws when there is none. Unity returns the first enabled tagged camera, or null.
		/// </summary>
		public static Camera main { get { return GameObject.FindGameObjectsWithTag ("MainCamera") [0].GetComponent<Camera> (); } }
	}

	public class AudioListener : Behaviour {
	}

	public class MeshRenderer : Behaviour {
		public Material material;
	}

	public class Shader {
	}

	public class Material {
		public Shader shader;
		public string name;
		public Color color;

		public Material (Shader shader) {
			this.shader = shader;
		}
	}

	public class TextMesh : Component {
		public string text;
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1) {
			this.r = r; this.g = g; this.b = b; this.a = a;
		}
	}

	public static class ColorUtility {
		public static string ToHtmlStringRGB (Color color) {
			return Hex (color.r) + Hex (color.g) + Hex (color.b);
		}

		static string Hex (float v) {
			return ((int) Math.Round (Math.Clamp (v, 0, 1) * 255)).ToString ("X2");
		}

		/// lê só "#RRGGBB"
		public static bool TryParseHtmlString (string htmlString, out Color color) {
			color = new Color ();
			if (htmlString.Length != 7 || htmlString [0] != '#' || !htmlString.Skip (1).All (Uri.IsHexDigit)) {
				return false;
			}
			int v = Convert.ToInt32 (htmlString.Substring (1), 16);
			color = new Color ((v >> 16) / 255f, (v >> 8 & 255) / 255f, (v & 255) / 255f);
			return true;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x; this.y = y; this.z = z;
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			t = Math.Clamp (t, 0, 1);
			return new Vector3 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x; this.y = y; this.z = z; this.w = w;
		}
	}

	public class WWW {
		static readonly HttpClient cliente = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };

		/// envia o GET em outra thread, como o do Unity; o programa espera ela terminar antes de sair
		public WWW (string url) {
			new Thread (() => {
				try {
					cliente.GetAsync (url).Wait ();
				} catch (Exception) {
				}
			}).Start ();
		}

		public static string EscapeURL (string s) {
			return WebUtility.UrlEncode (s);
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Component {
		public string text;
	}
}
