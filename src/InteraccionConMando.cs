using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.InputSystem;
using Unity.Netcode;

[RequireComponent(typeof(Collider))]
public class InteraccionConMando : NetworkBehaviour
{
    [Header("Acciones al interactuar")]
    [Tooltip("Scripts que implementan IEjecutable y se ejecutarán al hacer clic o trigger.")]
    [SerializeField] private List<NetworkBehaviour> acciones = new List<NetworkBehaviour>();

    [Header("Configuración VR")]
    [Tooltip("Distancia máxima del raycast VR para activar el objeto")]
    [SerializeField] private float maxDistanciaRaycast = 5f;

    /// <summary>
    /// XR devices whose trigger was already down last frame, so a held trigger fires once per press.
    /// </summary>
    private HashSet<UnityEngine.XR.InputDevice> gatillosPresionados = new HashSet<UnityEngine.XR.InputDevice>();

    /// <summary>
    /// Each peer polls only its own input. Each action decides for itself how it reaches other
    /// players.
    /// </summary>
    void Update()
    {
        // PC: clic izquierdo
        if (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
        {
            Ray ray = Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue());
            // Only the first collider hit counts, so anything in front of this object blocks the
            // click.
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                if (hit.collider.gameObject == gameObject)
                {
                    EjecutarAcciones();
                }
            }
        }

        // VR: trigger del mando usando XR.InputDevices
        List<UnityEngine.XR.InputDevice> devices = new List<UnityEngine.XR.InputDevice>();
        // triggerButton reports held, not newly pressed, so gatillosPresionados keeps the triggers
        // that were already down.
        InputDevices.GetDevices(devices);

        foreach (var device in devices)
        {
            bool triggerPressed;
            if (device.TryGetFeatureValue(UnityEngine.XR.CommonUsages.triggerButton, out triggerPressed) && triggerPressed)
            {
                // Only the frame the trigger goes down counts, not each frame it stays down.
                if (!gatillosPresionados.Add(device))
                    continue;

                // The VR ray starts at the main camera, the headset view, not at the controller.
                Ray vrRay = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
                if (Physics.Raycast(vrRay, out RaycastHit hit, maxDistanciaRaycast))
                {
                    if (hit.collider.gameObject == gameObject)
                    {
                        EjecutarAcciones();
                        // Stops after one run per frame even if several controllers have the
                        // trigger down.
                        break;
                    }
                }
            }
            else
            {
                gatillosPresionados.Remove(device);
            }
        }
    }

    private void EjecutarAcciones()
    {
        foreach (var accion in acciones)
        {
            // Entries that do not implement IEjecutable are only logged and skipped.
            if (accion is IEjecutable ejecutable)
                ejecutable.EjecutarAccion();
            else
                Debug.LogWarning($"El script asignado no implementa IEjecutable: {accion.name}");
        }
    }
}
