// Stand-in for the host's part of the Unity engine, not Unity API: the scene and its player loop,
// driven one frame at a time, and the editor's inspector (fields set by name as a scene file sets
// them, and its context menu).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Netcode;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Escena
    {
        class Corrutina
        {
            public IEnumerator pasos;
            public float hasta;
            public int fotograma;
        }

        const BindingFlags Miembros = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly List<GameObject> objetos = new List<GameObject>();
        static readonly List<Corrutina> corrutinas = new List<Corrutina>();
        static HashSet<(BoxCollider, BoxCollider)> contactos = new HashSet<(BoxCollider, BoxCollider)>();
        static int fotograma;

        /// <summary>Leaves an empty scene: no objects, devices or NetworkManager, time at 0.</summary>
        public static void Vaciar()
        {
            objetos.Clear();
            corrutinas.Clear();
            contactos.Clear();
            Time.time = Time.deltaTime = 0;
            NetworkManager.Singleton = null;
            InputSystem.InputSystem.dispositivos.Clear();
            Mouse.current = null;
            XR.InputDevices.conectados.Clear();
        }

        /// <summary>Sets fields by name, private [SerializeField] ones included, as a scene file does.</summary>
        public static T Asignar<T>(T componente, params (string campo, object valor)[] campos) where T : Component
        {
            foreach ((string campo, object valor) in campos)
                componente.GetType().GetField(campo, Miembros).SetValue(componente, valor);
            return componente;
        }

        /// <summary>Runs the method that carries [ContextMenu(elemento)], as the inspector does.</summary>
        public static void Menu(Component componente, string elemento) =>
            componente.GetType().GetMethods(Miembros).First(m => m.GetCustomAttribute<ContextMenu>()?.nombre == elemento).Invoke(componente, null);

        /// <summary>
        /// Runs frames of deltaTime seconds: Awake for components not yet awoken, Start before a
        /// component's first Update, trigger contacts, Update, then coroutines.
        /// </summary>
        public static void Fotograma(float deltaTime, int veces = 1)
        {
            for (int i = 0; i < veces; i++)
            {
                fotograma++;
                Time.deltaTime = deltaTime;
                Time.time += deltaTime;
                Mouse.current?.leftButton.Avanzar();
                MonoBehaviour nuevo;
                while ((nuevo = Componentes<MonoBehaviour>(false).FirstOrDefault(c => c.etapa == 0)) != null)
                {
                    nuevo.etapa = 1;
                    Llamar(nuevo, "Awake");
                }
                foreach (MonoBehaviour c in Componentes<MonoBehaviour>().Where(c => c.etapa == 1).ToList())
                {
                    c.etapa = 2;
                    Llamar(c, "Start");
                }
                Contactos();
                foreach (MonoBehaviour c in Componentes<MonoBehaviour>().Where(c => c.etapa == 2).ToList())
                    Llamar(c, "Update");
                foreach (Corrutina c in corrutinas.ToList())
                    if (c.fotograma < fotograma && Time.time >= c.hasta && !Avanzar(c))
                        corrutinas.Remove(c);
            }
        }

        /// <summary>The components of type T, of active objects only unless activos is false.</summary>
        internal static IEnumerable<T> Componentes<T>(bool activos = true) =>
            objetos.ToList().Where(o => !activos || o.activeInHierarchy).SelectMany(o => o.componentes.OfType<T>().ToList());

        internal static void IniciarCorrutina(IEnumerator pasos)
        {
            Corrutina corrutina = new Corrutina { pasos = pasos };
            if (Avanzar(corrutina))
                corrutinas.Add(corrutina);
        }

        /// <summary>Runs a coroutine up to its next yield; false once it has ended.</summary>
        static bool Avanzar(Corrutina corrutina)
        {
            corrutina.fotograma = fotograma;
            if (!corrutina.pasos.MoveNext())
                return false;
            corrutina.hasta = corrutina.pasos.Current is WaitForSeconds espera ? Time.time + espera.segundos : 0;
            return true;
        }

        /// <summary>OnTriggerEnter to both objects once two boxes, one a trigger, start to overlap.</summary>
        static void Contactos()
        {
            List<BoxCollider> cajas = Componentes<BoxCollider>().ToList();
            HashSet<(BoxCollider, BoxCollider)> ahora = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < cajas.Count; i++)
                for (int j = i + 1; j < cajas.Count; j++)
                {
                    BoxCollider a = cajas[i], b = cajas[j];
                    if ((a.isTrigger || b.isTrigger) && a.Cruza(b) && ahora.Add((a, b)) && !contactos.Contains((a, b)))
                    {
                        foreach (Component c in a.gameObject.componentes.ToList())
                            Llamar(c, "OnTriggerEnter", b);
                        foreach (Component c in b.gameObject.componentes.ToList())
                            Llamar(c, "OnTriggerEnter", a);
                    }
                }
            contactos = ahora;
        }

        /// <summary>Calls a private message method by name, as the engine does, where the component has one.</summary>
        static void Llamar(Component componente, string metodo, params object[] argumentos) =>
            componente.GetType().GetMethod(metodo, Miembros)?.Invoke(componente, argumentos);
    }
}
