// Each test runs src/ as a scene joins it: fields set as the scene sets them, the scene loaded,
// the host started, frames and input driven.
using System;
using System.Collections.Generic;
using System.IO;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.XR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests build their objects, set serialized fields through Escena.Asignar, call Cargar, then
/// advance time with Escena.Fotograma and read transforms or captured console text. Console.SetOut
/// is process-wide and all tests share one scene, so the assembly turns off test parallelization.
/// </summary>
public class Pruebas
{
    /// <summary>
    /// Name of the context-menu item that Escena.Menu invokes on an action component to run it.
    /// </summary>
    const string Menu = "Ejecutar Acción";
    /// <summary>
    /// Receives everything written to Console, so warnings logged by the actions can be checked
    /// with Assert.Contains.
    /// </summary>
    readonly StringWriter consola = new StringWriter();

    /// <summary>
    /// xUnit builds a fresh instance for every test, so each test starts from an emptied scene, a
    /// new console capture and one camera at z = -10. The click tests expect that camera's ray
    /// through screen point (960, 540) to reach objects at the origin.
    /// </summary>
    public Pruebas()
    {
        Escena.Vaciar();
        Console.SetOut(consola);
        new GameObject("Camara").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
    }

    /// <summary>Loads the scene (Awake, Start), then starts the host when there is one.</summary>
    static NetworkManager Cargar(bool conHost = true)
    {
        // A zero-length frame runs the load callbacks without advancing time, so delays and
        // durations measured by later frames start from zero.
        Escena.Fotograma(0);
        if (!conHost)
            return null;
        // The NetworkManager is created only after loading, so it does not yet exist while the
        // scene's own Awake and Start run.
        NetworkManager red = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        red.StartHost();
        return red;
    }

    /// <summary>
    /// A BoxCollider of default size reaches 0.5 on each side of posicion, and the ray and contact
    /// tests rely on that for their distances.
    /// </summary>
    static GameObject Caja(string nombre, Vector3 posicion)
    {
        GameObject objeto = new GameObject(nombre);
        objeto.transform.position = posicion;
        objeto.AddComponent<BoxCollider>();
        return objeto;
    }

    /// <summary>An action whose effect shows at once: objeto's scale becomes (2, 2, 2).</summary>
    static AccionEscalar Agrandar(GameObject objeto) =>
        Escena.Asignar(objeto.AddComponent<AccionEscalar>(), ("objeto", objeto), ("escalaObjetivo", new Vector3(2, 2, 2)), ("tiempo", 0f));

    /// <summary>
    /// Compares by the length of the difference, so the 0.001 tolerance applies to all axes
    /// together rather than to each axis.
    /// </summary>
    static void Cerca(Vector3 esperado, Vector3 real) =>
        Assert.True(((System.Numerics.Vector3)(esperado - real)).Length() < 1e-3f, $"esperado {esperado}, real {real}");

    [Fact]
    public void AccionMover_llega_al_destino_global_tras_tiempo_y_al_local_relativo_al_padre()
    {
        GameObject padre = new GameObject("Padre"), hijo = new GameObject("Hijo");
        padre.transform.position = new Vector3(10, 0, 0);
        hijo.transform.SetParent(padre.transform, false);
        // The global move has a 0.5 s delay and the default tiempo. The local move has tiempo 0,
        // so it finishes within its own menu call.
        AccionMover global = Escena.Asignar(padre.AddComponent<AccionMover>(), ("objeto", padre), ("coordenadas", new Vector3(0, 0, 4)), ("retraso", 0.5f));
        AccionMover local = Escena.Asignar(hijo.AddComponent<AccionMover>(), ("objeto", hijo), ("coordenadas", new Vector3(1, 2, 3)),
            ("tipoCoordenada", AccionMover.TipoCoordenada.Local), ("tiempo", 0f));
        Cargar();

        // Local coordinates are relative to the parent at (10, 0, 0), so (1, 2, 3) puts the child
        // at (11, 2, 3) in world space.
        Escena.Menu(local, Menu);
        Cerca(new Vector3(11, 2, 3), hijo.transform.position);
        Escena.Menu(global, Menu);
        // At 0.25 s the 0.5 s delay has not passed, so the parent has not moved yet.
        Escena.Fotograma(0.25f);
        Cerca(new Vector3(10, 0, 0), padre.transform.position);
        Escena.Fotograma(0.25f, 2);
        // At 0.75 s in total the parent is expected halfway from (10, 0, 0) to (0, 0, 4), that is
        // (5, 0, 2).
        Cerca(new Vector3(5, 0, 2), padre.transform.position);
        Escena.Fotograma(0.25f, 2);
        Cerca(new Vector3(0, 0, 4), padre.transform.position);
        Cerca(new Vector3(1, 2, 3), hijo.transform.localPosition);
        // The child keeps its local (1, 2, 3), so moving the parent to (0, 0, 4) carries the child
        // to (1, 2, 7).
        Cerca(new Vector3(1, 2, 7), hijo.transform.position);
    }

    [Fact]
    public void AccionRotar_lee_los_angulos_en_0_a_360_global_y_local()
    {
        GameObject padre = new GameObject("Padre"), hijo = new GameObject("Hijo");
        hijo.transform.SetParent(padre.transform, false);
        padre.transform.eulerAngles = new Vector3(0, 90, 0);
        // A target yaw of -90 is read as 270, so the parent turns from 90 to 270.
        AccionRotar global = Escena.Asignar(padre.AddComponent<AccionRotar>(), ("objeto", padre), ("coordenadas", new Vector3(0, -90, 0)));
        AccionRotar local = Escena.Asignar(hijo.AddComponent<AccionRotar>(), ("objeto", hijo), ("coordenadas", new Vector3(30, 45, 0)),
            ("tipoRotacion", AccionRotar.TipoRotacion.Local));
        Cargar();

        Escena.Menu(local, Menu);
        Escena.Menu(global, Menu);
        // A negative angle turns the short way, as its 0 to 360 form: 90, 135, ... 270.
        Escena.Fotograma(0.25f);
        // The assertions imply 45 degrees per 0.25 s frame: 90 + 45 = 135 after the first frame,
        // and 270 after four.
        Cerca(new Vector3(0, 135, 0), padre.transform.eulerAngles);
        Escena.Fotograma(0.25f, 3);
        Cerca(new Vector3(0, 270, 0), padre.transform.eulerAngles);
        Cerca(new Vector3(30, 45, 0), hijo.transform.localEulerAngles);
        // The child's world yaw adds its local 45 to the parent's 270, giving 315.
        Cerca(new Vector3(30, 315, 0), hijo.transform.eulerAngles);
    }

    [Fact]
    public void AccionEscalar_alcanza_la_escala_objetivo()
    {
        GameObject objeto = new GameObject("Objeto");
        AccionEscalar escalar = Escena.Asignar(objeto.AddComponent<AccionEscalar>(), ("objeto", objeto), ("escalaObjetivo", new Vector3(3, 1, 5)), ("retraso", 0.5f));
        Cargar();

        Escena.Menu(escalar, Menu);
        // The scale starts at (1, 1, 1), and the 0.5 s delay keeps it there after 0.25 s.
        Escena.Fotograma(0.25f);
        Cerca(Vector3.one, objeto.transform.localScale);
        Escena.Fotograma(0.25f, 2);
        // At 0.75 s each axis is halfway from 1 to its target: (1 + 3) / 2 = 2, then 1, then (1 +
        // 5) / 2 = 3.
        Cerca(new Vector3(2, 1, 3), objeto.transform.localScale);
        Escena.Fotograma(0.25f, 2);
        Cerca(new Vector3(3, 1, 5), objeto.transform.localScale);
    }

    [Fact]
    public void CambiarMaterial_cambia_su_ranura_y_fuera_de_rango_solo_avisa()
    {
        Material gris = new Material { name = "Gris" }, rojo = new Material { name = "Rojo" };
        GameObject objeto = new GameObject("Objeto"), sinRed = new GameObject("SinRed");
        objeto.AddComponent<NetworkObject>();
        MeshRenderer renderer = objeto.AddComponent<MeshRenderer>(), otro = sinRed.AddComponent<MeshRenderer>();
        renderer.materials = otro.materials = new[] { gris, gris };
        // cambiar targets slot 1 of two and fuera targets slot 2, which does not exist. primera
        // leaves indiceMaterial unset, on an object that starts without a NetworkObject.
        CambiarMaterial cambiar = Escena.Asignar(objeto.AddComponent<CambiarMaterial>(), ("objeto", objeto), ("nuevoMaterial", rojo), ("indiceMaterial", 1));
        CambiarMaterial fuera = Escena.Asignar(objeto.AddComponent<CambiarMaterial>(), ("objeto", objeto), ("nuevoMaterial", rojo), ("indiceMaterial", 2));
        CambiarMaterial primera = Escena.Asignar(sinRed.AddComponent<CambiarMaterial>(), ("objeto", sinRed), ("nuevoMaterial", rojo));
        Cargar();

        // The out-of-range action runs first to show that it leaves both slots gray and only
        // writes the warning.
        Escena.Menu(fuera, Menu);
        Assert.Equal(new[] { gris, gris }, renderer.materials);
        Assert.Contains("Warning: [CambiarMaterial] Índice 2 fuera de rango. Total disponibles: 2", consola.ToString());
        Escena.Menu(cambiar, Menu);
        Assert.Equal(new[] { gris, rojo }, renderer.materials);
        Escena.Menu(primera, Menu);
        // The object that started without a NetworkObject is expected to have one by now, while
        // its materials stay unchanged.
        Assert.NotNull(sinRed.GetComponent<NetworkObject>());
        Assert.Equal(new[] { gris, gris }, otro.materials);
    }

    [Fact]
    public void DesaparecerAlClick_deja_objeto_activo_segun_activar()
    {
        GameObject propio = new GameObject("Propio"), oculto = new GameObject("Oculto");
        oculto.SetActive(false);
        // ocultar has no fields set and is expected to act on its own object and deactivate it.
        // mostrar points at the inactive object with activar true.
        DesaparecerAlClick ocultar = propio.AddComponent<DesaparecerAlClick>();
        DesaparecerAlClick mostrar = Escena.Asignar(propio.AddComponent<DesaparecerAlClick>(), ("objeto", oculto), ("activar", true));
        Cargar();

        mostrar.EjecutarAccion();
        ocultar.EjecutarAccion();
        Assert.True(oculto.activeSelf);
        Assert.False(propio.activeSelf);
    }

    [Fact]
    public void ActivarAccion_apaga_una_accion_que_luego_solo_avisa()
    {
        GameObject objeto = new GameObject("Objeto");
        AccionEscalar escalar = Agrandar(objeto);
        // apagar holds escalar in its list with activar false, so running it is expected to
        // disable escalar.
        ActivarAccion apagar = Escena.Asignar(objeto.AddComponent<ActivarAccion>(), ("acciones", new List<NetworkBehaviour> { escalar }), ("activar", false));
        Cargar();

        Escena.Menu(apagar, Menu);
        // The disabled action leaves the scale at one and only logs the warning, which is matched
        // here with its exact spacing.
        Escena.Menu(escalar, Menu);
        Cerca(Vector3.one, objeto.transform.localScale);
        Assert.Contains("Warning:  Acción no ejecutada. Verifica configuración.", consola.ToString());
    }

    [Fact]
    public void InteraccionConMando_clic_sin_nada_delante_y_gatillo_XR_dentro_de_la_distancia()
    {
        // delante sits at z = -5, between the camera at -10 and the target at the origin, so the
        // first click hits delante instead.
        GameObject objetivo = Caja("Objetivo", Vector3.zero), delante = Caja("Delante", new Vector3(0, 0, -5));
        GameObject ajeno = new GameObject("Ajeno");
        // The list mixes a scaling action on the target with a Disparador on ajeno. The Disparador
        // is expected to produce a warning naming Ajeno instead of running.
        InteraccionConMando interaccion = Escena.Asignar(objetivo.AddComponent<InteraccionConMando>(),
            ("acciones", new List<NetworkBehaviour> { Agrandar(objetivo), ajeno.AddComponent<Disparador>() }));
        Cargar();
        Mouse raton = InputSystem.AddDevice<Mouse>();

        raton.Clic(new Vector2(960, 540));
        Escena.Fotograma(0.25f);
        Cerca(Vector3.one, objetivo.transform.localScale);
        // Disabling the blocker lets the second click at the same point reach the target, which
        // then scales to 2.
        delante.SetActive(false);
        raton.Clic(new Vector2(960, 540));
        Escena.Fotograma(0.25f);
        Cerca(new Vector3(2, 2, 2), objetivo.transform.localScale);
        Assert.Contains("Warning: El script asignado no implementa IEjecutable: Ajeno", consola.ToString());

        // XR trigger: the headset's ray reaches the target 9.5 units away, once per press.
        UnityEngine.XR.InputDevice mando = UnityEngine.XR.InputDevices.Conectar();
        // The target's near face is at z = -0.5, 9.5 units from the camera, so a reach of 5
        // misses. At a reach of 10, a released trigger does nothing, the first press fires, and a
        // trigger still held on the next frame does not fire again.
        foreach ((float distancia, bool pulsado, bool dispara) in new[] { (5f, true, false), (10f, false, false), (10f, true, true), (10f, true, false) })
        {
            // Resetting the scale on each pass makes every case show only the effect of its own
            // frame.
            objetivo.transform.localScale = Vector3.one;
            // Assigning maxDistanciaRaycast on the live component between frames changes the reach
            // used on the next frame.
            Escena.Asignar(interaccion, ("maxDistanciaRaycast", distancia));
            mando.Fijar(UnityEngine.XR.CommonUsages.triggerButton, pulsado);
            Escena.Fotograma(0.25f);
            Cerca(dispara ? new Vector3(2, 2, 2) : Vector3.one, objetivo.transform.localScale);
        }
    }

    [Fact]
    public void InteraccionRayo_clic_gatillo_al_cruzar_0_8_y_desde_VR()
    {
        GameObject objetivo = Caja("Objetivo", Vector3.zero);
        InteraccionRayo rayo = Escena.Asignar(objetivo.AddComponent<InteraccionRayo>(), ("acciones", new List<MonoBehaviour> { Agrandar(objetivo) }));
        // A controller with no trigger control is added first, so the code must pass over it and
        // still read the real XRController added after it.
        InputSystem.AddDevice<MandoSinGatillo>();
        AxisControl gatillo = (AxisControl)InputSystem.AddDevice<XRController>()["trigger"];
        Mouse raton = InputSystem.AddDevice<Mouse>();
        Cargar();

        // Nothing blocks the ray here, so the first click at the screen centre hits the target
        // directly.
        raton.Clic(new Vector2(960, 540));
        Escena.Fotograma(0.25f);
        Cerca(new Vector3(2, 2, 2), objetivo.transform.localScale);
        // The trigger fires only when it rises from below to 0.8 or more. 0.5 stays under, 0.85
        // crosses, 0.9 is still above, 0.2 drops back, and exactly 0.8 crosses again.
        foreach ((float valor, bool dispara) in new[] { (0.5f, false), (0.85f, true), (0.9f, false), (0.2f, false), (0.8f, true) })
        {
            objetivo.transform.localScale = Vector3.one;
            gatillo.Fijar(valor);
            Escena.Fotograma(0.25f);
            Cerca(dispara ? new Vector3(2, 2, 2) : Vector3.one, objetivo.transform.localScale);
        }
        objetivo.transform.localScale = Vector3.one;
        // InteractuarDesdeVR runs the actions with no input device involved.
        rayo.InteractuarDesdeVR();
        Cerca(new Vector3(2, 2, 2), objetivo.transform.localScale);
    }

    /// <summary>An XR controller that has no control named "trigger".</summary>
    class MandoSinGatillo : XRController
    {
        /// <summary>
        /// Removes the "trigger" entry from its controls at construction, so lookups by that name
        /// find nothing.
        /// </summary>
        public MandoSinGatillo() { controles.Remove("trigger"); }
    }

    [Fact]
    public void InteraccionRayo_sin_NetworkManager_ejecuta_en_local()
    {
        GameObject objetivo = Caja("Objetivo", Vector3.zero);
        Escena.Asignar(objetivo.AddComponent<InteraccionRayo>(), ("acciones", new List<MonoBehaviour> { objetivo.AddComponent<DesaparecerAlClick>() }));
        // With no NetworkManager at all, the click is expected to run DesaparecerAlClick directly
        // and log a warning.
        Cargar(conHost: false);

        InputSystem.AddDevice<Mouse>().Clic(new Vector2(960, 540));
        Escena.Fotograma(0.25f);
        Assert.False(objetivo.activeSelf);
        Assert.Contains("Warning: No hay NetworkManager. Ejecutando local.", consola.ToString());
    }

    [Fact]
    public void InteraccionDeContacto_solo_con_un_identificador_habilitado_y_en_el_servidor()
    {
        GameObject zona = Caja("Zona", Vector3.zero);
        // The zone's collider is a trigger at the origin. A visitor box at x = 0.5 overlaps it,
        // and one at x = 10 is well outside.
        zona.GetComponent<BoxCollider>().isTrigger = true;
        Escena.Asignar(zona.AddComponent<InteraccionDeContacto>(), ("acciones", new List<NetworkBehaviour> { Agrandar(zona) }),
            ("disparadoresPermitidos", new List<InteraccionDeContacto.DisparadorSeleccion> {
                new InteraccionDeContacto.DisparadorSeleccion { identificador = "Llave", habilitado = true },
                new InteraccionDeContacto.DisparadorSeleccion { identificador = "Ganzua", habilitado = false } }));
        List<GameObject> visitantes = new List<GameObject>();
        // The visitors cover a disabled identifier, an unlisted one, one with no Disparador
        // (null), and the enabled Llave last.
        foreach (string identificador in new[] { "Ganzua", "Otro", null, "Llave" })
        {
            GameObject visitante = Caja(identificador ?? "SinDisparador", new Vector3(10, 0, 0));
            if (identificador != null)
                visitante.AddComponent<Disparador>().identificador = identificador;
            visitantes.Add(visitante);
        }
        Cargar(conHost: false);
        // The NetworkManager exists but is not started, so the component is not yet running as the
        // server.
        NetworkManager red = new GameObject("NetworkManager").AddComponent<NetworkManager>();

        // Not yet the server: the allowed Llave enters and nothing runs.
        visitantes[3].transform.position = new Vector3(0.5f, 0, 0);
        Escena.Fotograma(0.25f);
        // Moving Llave out again lets it make a fresh entry after the host starts.
        visitantes[3].transform.position = new Vector3(10, 0, 0);
        Escena.Fotograma(0.25f);
        Cerca(Vector3.one, zona.transform.localScale);

        red.StartHost();
        // Each visitor enters and stays inside. The scale is checked to be still one before each
        // entry, so only Llave, entering last, is expected to trigger the action.
        foreach (GameObject visitante in visitantes)
        {
            Cerca(Vector3.one, zona.transform.localScale);
            visitante.transform.position = new Vector3(0.5f, 0, 0);
            Escena.Fotograma(0.25f);
        }
        Cerca(new Vector3(2, 2, 2), zona.transform.localScale);
    }
}
