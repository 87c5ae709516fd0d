// The host's part, as Unity plays it: builds a small scene as a designer would in the inspector,
// starts the host, drives frames and input, and prints what the project's code did.
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.XR;

// Creates a named object in the scene at a world position; with conCaja it also gets a BoxCollider
// of size one, and only such boxes are seen by Physics.Raycast and by the trigger contacts, so
// only objects made with true can be clicked or touched.
GameObject Objeto(string nombre, Vector3 posicion, bool conCaja)
{
    GameObject objeto = new GameObject(nombre);
    objeto.transform.position = posicion;
    if (conCaja)
        objeto.AddComponent<BoxCollider>();
    return objeto;
}

// Echoes the menu choice, then runs the component's method marked [ContextMenu("Ejecutar
// Acción")]; a component without one makes Escena.Menu's First throw InvalidOperationException.
void Menu(Component accion)
{
    Console.WriteLine($"> Ejecutar Acción: {accion.GetType().Name} en {accion.name}");
    Escena.Menu(accion, "Ejecutar Acción");
}

Material gris = new Material { name = "Gris" }, rojo = new Material { name = "Rojo" }, dorado = new Material { name = "Dorado" };
// The only camera, so Camera.main returns it; with no rotation it looks along +z from (0, 1, -10).
Objeto("Camara Principal", new Vector3(0, 1, -10), false).AddComponent<Camera>();
// The NetworkManager constructor sets NetworkManager.Singleton, which each NetworkBehaviour's
// IsServer and IsClient read; both stay false until StartHost below.
NetworkManager red = new GameObject("NetworkManager").AddComponent<NetworkManager>();

// Actions run from the inspector's context menu.
GameObject plataforma = Objeto("Plataforma", new Vector3(0, 0, 20), false), pasajero = Objeto("Pasajero", Vector3.zero, false);
// With worldPositionStays false the child keeps its local values, so the next line puts the
// passenger at world (0, 1, 20), one unit above the platform.
pasajero.transform.SetParent(plataforma.transform, false);
pasajero.transform.localPosition = new Vector3(0, 1, 0);
// Asignar sets fields by exact name through reflection: a misspelt name leaves GetField null and
// throws, and a value of the wrong type makes SetValue throw ArgumentException.
AccionMover moverPlataforma = Escena.Asignar(plataforma.AddComponent<AccionMover>(), ("objeto", plataforma),
    ("coordenadas", new Vector3(10, 0, 20)), ("tipoCoordenada", AccionMover.TipoCoordenada.Global));
AccionMover moverPasajero = Escena.Asignar(pasajero.AddComponent<AccionMover>(), ("objeto", pasajero),
    ("coordenadas", new Vector3(0, 2, 0)), ("tipoCoordenada", AccionMover.TipoCoordenada.Local), ("tiempo", 0.5f));
AccionRotar rotarPlataforma = Escena.Asignar(plataforma.AddComponent<AccionRotar>(), ("objeto", plataforma), ("coordenadas", new Vector3(0, -90, 0)));
GameObject estatua = Objeto("Estatua", new Vector3(-20, 0, 20), false);
estatua.AddComponent<MeshRenderer>().materials = new[] { gris, gris };
AccionEscalar escalarEstatua = Escena.Asignar(estatua.AddComponent<AccionEscalar>(), ("objeto", estatua), ("escalaObjetivo", new Vector3(1, 3, 1)));
CambiarMaterial dorarEstatua = Escena.Asignar(estatua.AddComponent<CambiarMaterial>(), ("objeto", estatua), ("nuevoMaterial", dorado));
// Index 5 lies past the statue's two materials, so this component is run with an index that
// doesn't exist.
CambiarMaterial indiceFuera = Escena.Asignar(estatua.AddComponent<CambiarMaterial>(), ("objeto", estatua), ("nuevoMaterial", rojo), ("indiceMaterial", 5));
DesaparecerAlClick ocultarEstatua = estatua.AddComponent<DesaparecerAlClick>();
ActivarAccion apagarMover = Escena.Asignar(plataforma.AddComponent<ActivarAccion>(),
    ("acciones", new List<NetworkBehaviour> { moverPlataforma }), ("activar", false));

// A click runs the cube's actions, an XR trigger pull the door's, and a contact the gate's.
GameObject cubo = Objeto("Cubo", new Vector3(3, 1, 0), true);
cubo.AddComponent<MeshRenderer>().materials = new[] { gris, gris };
// The list type must match the field's declared type for SetValue to accept it: NetworkBehaviour
// here, MonoBehaviour for the door below.
Escena.Asignar(cubo.AddComponent<InteraccionConMando>(), ("acciones", new List<NetworkBehaviour> {
    Escena.Asignar(cubo.AddComponent<AccionEscalar>(), ("objeto", cubo), ("escalaObjetivo", new Vector3(2, 2, 2))),
    Escena.Asignar(cubo.AddComponent<CambiarMaterial>(), ("objeto", cubo), ("nuevoMaterial", rojo), ("indiceMaterial", 1)) }));
// The door sits on the camera's axis, 10 units ahead of it.
GameObject puerta = Objeto("Puerta", new Vector3(0, 1, 0), true);
Escena.Asignar(puerta.AddComponent<InteraccionRayo>(), ("acciones", new List<MonoBehaviour> {
    Escena.Asignar(puerta.AddComponent<AccionRotar>(), ("objeto", puerta), ("coordenadas", new Vector3(0, 90, 0)), ("tiempo", 0.5f)) }));
GameObject zona = Objeto("Zona", new Vector3(-5, 0, 5), true), barrera = Objeto("Barrera", new Vector3(-5, 0, 8), false);
// Escena reports a contact only when at least one of the two boxes is a trigger.
zona.GetComponent<BoxCollider>().isTrigger = true;
Escena.Asignar(zona.AddComponent<InteraccionDeContacto>(),
    ("disparadoresPermitidos", new List<InteraccionDeContacto.DisparadorSeleccion> {
        new InteraccionDeContacto.DisparadorSeleccion { identificador = "Llave", habilitado = true },
        new InteraccionDeContacto.DisparadorSeleccion { identificador = "Ganzua", habilitado = false } }),
    ("acciones", new List<NetworkBehaviour> {
        Escena.Asignar(barrera.AddComponent<AccionMover>(), ("objeto", barrera), ("coordenadas", new Vector3(-5, -3, 8)), ("tiempo", 0.5f)) }));
// The key's box, x -15.5..-14.5, stays clear of the zone's -5.5..-4.5 until the loop moves it.
GameObject llave = Objeto("Llave", new Vector3(-15, 0, 5), true);
Disparador disparador = llave.AddComponent<Disparador>();

// The scene loads (Awake, Start), then the host starts and spawns its NetworkObjects.
Escena.Fotograma(0);
// The host starts after the first frame, so every component's Awake and Start run while IsServer
// is still false.
red.StartHost();
Console.WriteLine($"Host iniciado: servidor {red.IsServer}, objetos de red {red.SpawnManager.SpawnedObjects.Count}");

Menu(moverPlataforma);
Menu(moverPasajero);
// Five frames of 0.25 s advance Time.time by 1.25 s; waiting coroutines resume at the end of a
// frame.
Escena.Fotograma(0.25f, 5);
Console.WriteLine($"Plataforma en {plataforma.transform.position}; Pasajero en {pasajero.transform.position}, local {pasajero.transform.localPosition}");
Menu(rotarPlataforma);
Escena.Fotograma(0.25f, 5);
Console.WriteLine($"Plataforma gira a {plataforma.transform.eulerAngles}; Pasajero en {pasajero.transform.position}");
Menu(escalarEstatua);
Menu(dorarEstatua);
Menu(indiceFuera);
Escena.Fotograma(0.25f, 5);
Console.WriteLine($"Estatua: escala {estatua.transform.localScale}, materiales {string.Join(", ", Array.ConvertAll(estatua.GetComponent<MeshRenderer>().materials, m => m.name))}");
// DesaparecerAlClick has no context menu item: it runs as an interaction runs it.
Console.WriteLine("> EjecutarAccion: DesaparecerAlClick en Estatua");
ocultarEstatua.EjecutarAccion();
Console.WriteLine($"Estatua activa: {estatua.activeSelf}");
Menu(apagarMover);
Menu(moverPlataforma);

Console.WriteLine("> Clic izquierdo sobre el Cubo");
// AddDevice makes this mouse Mouse.current; the press shows as wasPressedThisFrame during the next
// frame only. At x 1240 the ray leans about 0.30 units sideways per unit of depth, (2·1240/1920 −
// 1)·tan 30°·1920/1080, so at the cube's front face, 9.5 units ahead, it is at x ≈ 2.84, inside
// the cube's 2.5..3.5.
InputSystem.AddDevice<Mouse>().Clic(new Vector2(1240, 540));
Escena.Fotograma(0.25f, 5);
Console.WriteLine($"Cubo: escala {cubo.transform.localScale}, materiales {string.Join(", ", Array.ConvertAll(cubo.GetComponent<MeshRenderer>().materials, m => m.name))}");

Console.WriteLine("> Gatillo del mando XR apuntando a la Puerta");
AxisControl gatillo = (AxisControl)InputSystem.AddDevice<XRController>()["trigger"];
// Nothing resets the axis, so it reads 0.9 in every later frame.
gatillo.Fijar(0.9f);
Escena.Fotograma(0.25f, 3);
Console.WriteLine($"Puerta gira a {puerta.transform.eulerAngles}");

foreach (string identificador in new[] { "Llave", "Ganzua" })
{
    Console.WriteLine($"> {identificador} entra en la Zona");
    disparador.identificador = identificador;
    // Moving the key onto the zone makes the boxes overlap, and the next frame sends
    // OnTriggerEnter once to the components of both objects.
    llave.transform.position = new Vector3(-5, 0, 5);
    Escena.Fotograma(0.25f, 3);
    Console.WriteLine($"Barrera en {barrera.transform.position}");
    llave.transform.position = new Vector3(-15, 0, 5);
    barrera.transform.position = new Vector3(-5, 0, 8);
    // This frame, with the key away, drops the pair from Escena's contact set; without it the
    // second pass would find the pair still recorded, and no OnTriggerEnter would be sent.
    Escena.Fotograma(0.25f);
}
