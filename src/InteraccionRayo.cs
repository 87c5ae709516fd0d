/*
 * Runs a list of IEjecutable actions when this object is clicked with the mouse, or hit by the
 * camera's forward ray while an XR controller trigger is pulled. Awake makes sure the object has a
 * NetworkObject and spawns it on the server. Update detects both inputs and hands off to
 * EjecutarAccionesRed, which runs the actions on the server and forwards a client's request
 * through a ServerRpc. valoresAnteriores keeps each controller's last trigger value across frames,
 * so one pull fires once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XR;
using Unity.Netcode;

[RequireComponent(typeof(BoxCollider))]
public class InteraccionRayo : NetworkBehaviour
{
    [Header("Acciones al interactuar")]
    [Tooltip("Lista de scripts que implementan IEjecutable")]
    [SerializeField] private List<MonoBehaviour> acciones = new List<MonoBehaviour>();

    private float umbralPresionado = 0.8f;
    /// <summary>
    /// Keyed by input device, and each entry is overwritten on every frame that device's trigger is
    /// read.
    /// </summary>
    private Dictionary<InputDevice, float> valoresAnteriores = new Dictionary<InputDevice, float>();

    private void Awake()
    {
        if (GetComponent<NetworkObject>() == null)
            gameObject.AddComponent<NetworkObject>();

        if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer)
        {
            NetworkObject netObj = GetComponent<NetworkObject>();
            if (!netObj.IsSpawned)
                netObj.Spawn();
        }
    }

    private void Start()
    {
        BoxCollider col = GetComponent<BoxCollider>();
        if (!col.isTrigger)
            col.isTrigger = true;

        // Seeds 0 for the controllers present at Start; controllers that appear later also start
        // from 0 through the ContainsKey fallback.
        foreach (var device in InputSystem.devices)
        {
            if (device is XRController)
            {
                valoresAnteriores[device] = 0f;
            }
        }
    }

    private void Update()
    {
        // Clic izquierdo del ratón (PC)
        if (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
        {
            Ray ray = Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue());
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                if (hit.collider.gameObject == gameObject)
                {
                    EjecutarAccionesRed();
                }
            }
        }

        // Raycast VR
        if (DetectarGatilloVR())
        {
            Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                if (hit.collider.gameObject == gameObject)
                {
                    EjecutarAccionesRed();
                }
            }
        }
    }

    private bool DetectarGatilloVR()
    {
        foreach (var device in InputSystem.devices)
        {
            if (device is XRController controller && controller.TryGetChildControl("trigger") is UnityEngine.InputSystem.Controls.AxisControl trigger)
            {
                float actual = trigger.ReadValue();
                float anterior = valoresAnteriores.ContainsKey(device) ? valoresAnteriores[device] : 0f;

                // Only the crossing counts. With 0.8, a previous 0.5 and a current 0.9 fire, but a
                // next frame at 0.95 does not, since 0.9 is already above. Returning here leaves
                // later controllers unread until the next frame.
                if (anterior < umbralPresionado && actual >= umbralPresionado)
                {
                    valoresAnteriores[device] = actual;
                    return true;
                }

                valoresAnteriores[device] = actual;
            }
        }
        return false;
    }

    private void EjecutarAccionesRed()
    {
        if (NetworkManager.Singleton == null)
        {
            Debug.LogWarning("No hay NetworkManager. Ejecutando local.");
            EjecutarAcciones();
            return;
        }

        // A server or host runs the actions directly and a client asks the server; with a manager
        // that is neither, nothing runs.
        if (NetworkManager.Singleton.IsServer)
        {
            EjecutarAcciones();
        }
        else if (NetworkManager.Singleton.IsClient)
        {
            EjecutarAccionesServerRpc();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void EjecutarAccionesServerRpc()
    {
        EjecutarAcciones();
    }

    public void EjecutarAcciones()
    {
        foreach (var script in acciones)
        {
            if (script is IEjecutable ejecutable)
            {
                ejecutable.EjecutarAccion();
            }
        }
    }

    public void InteractuarDesdeVR()
    {
        EjecutarAccionesRed();
    }
}
