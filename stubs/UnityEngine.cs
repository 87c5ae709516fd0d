// Stand-in for the Unity engine (UnityEngine), not Unity itself: the scene objects, transforms,
// math, time, log, camera, physics and renderer members that src/ calls, doing their work with
// System.Numerics. Escena.cs drives it as the engine's player loop would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => N.Vector3.Lerp(a, b, Mathf.Clamp01(t));

        public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
        public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
        public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
        public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Quaternion
    {
        internal N.Quaternion q;

        internal Quaternion(N.Quaternion q) { this.q = q; }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        /// <summary>Rotates z degrees around z, then x around x, then y around y.</summary>
        public static Quaternion Euler(Vector3 grados) =>
            new Quaternion(N.Quaternion.CreateFromYawPitchRoll(grados.y * Mathf.Deg2Rad, grados.x * Mathf.Deg2Rad, grados.z * Mathf.Deg2Rad));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);

        /// <summary>The angles that Euler turns back into this rotation, each in 0..360.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                N.Matrix4x4 m = N.Matrix4x4.CreateFromQuaternion(q);
                float x = MathF.Asin(Math.Clamp(-m.M32, -1f, 1f));
                // Looking straight up or down, y and z turn around the same axis: z is read as 0.
                bool vertical = MathF.Abs(m.M32) > 0.9999f;
                return new Vector3(Grados(x), Grados(vertical ? MathF.Atan2(-m.M13, m.M11) : MathF.Atan2(m.M31, m.M33)),
                    Grados(vertical ? 0 : MathF.Atan2(m.M12, m.M22)));
            }
        }

        static float Grados(float radianes) => (radianes * Mathf.Rad2Deg % 360f + 360f) % 360f;
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The attribute is ignored here: AddComponent adds only the requested type, unlike Unity,
        /// which also adds the required component.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    /// <summary>Marks a method that the inspector's context menu runs under this name.</summary>
    public class ContextMenu : Attribute
    {
        public readonly string nombre;

        public ContextMenu(string itemName) { nombre = itemName; }
    }

    public class Object
    {
        string nombre;

        public virtual string name { get => nombre; set => nombre = value; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> componentes = new List<Component>();

        /// <summary>Joins the scene with a Transform.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Escena.objetos.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This stub only sets the flag: no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake waits for the next Escena frame, unlike Unity, which calls Awake inside
            // AddComponent on an active object.
            T componente = new T { gameObject = this };
            componentes.Add(componente);
            return componente;
        }

        public T GetComponent<T>() => componentes.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class MonoBehaviour : Component
    {
        /// <summary>0 until Awake, 1 until Start, then 2.</summary>
        internal int etapa;

        /// <summary>
        /// Coroutines here keep running after the object is deactivated, unlike Unity, which stops
        /// them.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Escena.IniciarCorrutina(routine);
    }

    public class WaitForSeconds
    {
        internal readonly float segundos;

        public WaitForSeconds(float seconds) { segundos = seconds; }
    }

    public class Transform : Component
    {
        N.Vector3 posicion, escala = N.Vector3.One;
        N.Quaternion giro = N.Quaternion.Identity;

        /// <summary>
        /// SetParent ignores worldPositionStays and always keeps local values, unlike Unity, where
        /// true keeps the world position.
        /// </summary>
        public Transform parent { get; private set; }

        /// <summary>Keeps the local position, rotation and scale, as worldPositionStays false does.</summary>
        public void SetParent(Transform padre, bool worldPositionStays) => parent = padre;

        /// <summary>Local to world: scale, then rotation, then position, then the parent's.</summary>
        internal N.Matrix4x4 Matriz => N.Matrix4x4.CreateScale(escala) * N.Matrix4x4.CreateFromQuaternion(giro)
            * N.Matrix4x4.CreateTranslation(posicion) * MatrizDelPadre;

        N.Matrix4x4 MatrizDelPadre => parent == null ? N.Matrix4x4.Identity : parent.Matriz;

        public Vector3 localPosition { get => posicion; set => posicion = value; }
        public Vector3 localScale { get => escala; set => escala = value; }
        public Vector3 localEulerAngles { get => new Quaternion(giro).eulerAngles; set => giro = Quaternion.Euler(value).q; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => N.Vector3.Transform(N.Vector3.UnitZ, rotation.q);

        public Vector3 position
        {
            get => Matriz.Translation;
            set
            {
                N.Matrix4x4.Invert(MatrizDelPadre, out N.Matrix4x4 inversa);
                posicion = N.Vector3.Transform(value, inversa);
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? new Quaternion(giro) : parent.rotation * new Quaternion(giro);
            set => giro = parent == null ? value.q : N.Quaternion.Inverse(parent.rotation.q) * value.q;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>From the box's own space, where it spans -0.5..0.5 on each axis, to the world.</summary>
        internal N.Matrix4x4 Matriz => N.Matrix4x4.CreateScale(size) * N.Matrix4x4.CreateTranslation(center) * transform.Matriz;

        /// <summary>Whether the smallest world-aligned boxes around the two overlap.</summary>
        internal bool Cruza(BoxCollider otra)
        {
            (N.Vector3 min, N.Vector3 max) a = Limites(), b = otra.Limites();
            return N.Vector3.Min(N.Vector3.Min(a.max, b.max) - N.Vector3.Max(a.min, b.min), N.Vector3.Zero) == N.Vector3.Zero;
        }

        (N.Vector3 min, N.Vector3 max) Limites()
        {
            N.Vector3 min = new N.Vector3(float.MaxValue), max = new N.Vector3(float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                N.Vector3 esquina = N.Vector3.Transform(new N.Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f), Matriz);
                min = N.Vector3.Min(min, esquina);
                max = N.Vector3.Max(max, esquina);
            }
            return (min, max);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = N.Vector3.Normalize(direction); }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest box collider of an active object, triggers included, that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            foreach (BoxCollider caja in Escena.Componentes<BoxCollider>())
            {
                // In the box's own space the ray keeps its distances, and the box spans -0.5..0.5.
                N.Matrix4x4.Invert(caja.Matriz, out N.Matrix4x4 inversa);
                N.Vector3 origen = N.Vector3.Transform(ray.origin, inversa), direccion = N.Vector3.TransformNormal(ray.direction, inversa);
                float entrada = float.NegativeInfinity, salida = maxDistance;
                for (int eje = 0; eje < 3; eje++)
                {
                    float t1 = (-0.5f - origen[eje]) / direccion[eje], t2 = (0.5f - origen[eje]) / direccion[eje];
                    entrada = Math.Max(entrada, Math.Min(t1, t2));
                    salida = Math.Min(salida, Math.Max(t1, t2));
                }
                if (entrada >= 0 && entrada <= salida && (hitInfo.collider == null || entrada < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = caja, distance = entrada };
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>
    /// Camera.main here takes any camera on an active object, with no MainCamera tag, unlike Unity.
    /// </summary>
    public class Camera : Component
    {
        /// <summary>The first camera of an active object in the scene.</summary>
        public static Camera main => Escena.Componentes<Camera>().FirstOrDefault();

        /// <summary>Vertical, in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 pixels, unlike Unity, which reports the
        /// camera's actual render size.
        /// </summary>
        public int pixelWidth => 1920;
        public int pixelHeight => 1080;

        /// <summary>From the camera through a pixel, (0, 0) being the bottom left of the screen.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float alto = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            N.Vector3 direccion = new N.Vector3((2 * pos.x / pixelWidth - 1) * alto * pixelWidth / pixelHeight, (2 * pos.y / pixelHeight - 1) * alto, 1);
            return new Ray(transform.position, N.Vector3.Transform(direccion, transform.rotation.q));
        }
    }

    public class Material : Object { }

    public class MeshRenderer : Component
    {
        /// <summary>
        /// The getter copies only the array and returns the same Material objects, unlike Unity,
        /// which makes a copy of each material on access.
        /// </summary>
        Material[] lista = new Material[0];

        /// <summary>Hands out a copy and stores a copy, so an edit counts only once assigned back.</summary>
        public Material[] materials { get => (Material[])lista.Clone(); set => lista = (Material[])value.Clone(); }
    }
}
