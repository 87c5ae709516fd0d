using UnityEngine;
using Unity.Netcode;

public class DesaparecerAlClick : NetworkBehaviour, IEjecutable
{
    [SerializeField] private GameObject objeto;
    [SerializeField] private bool activar;
    [Header("Configuración de la acción")]
    [SerializeField] private bool accionActivada = true;

    private void Awake()
    {
        // Asigna el propio objeto si no se ha asignado
        if (objeto == null)
            objeto = gameObject;

        // Añade NetworkObject si no existe
        if (objeto.GetComponent<NetworkObject>() == null)
            objeto.AddComponent<NetworkObject>();

        // Hacer spawn si el servidor está activo y el objeto no está spawneado
        NetworkObject netObj = objeto.GetComponent<NetworkObject>();
        // Only the server spawns the object, with destroyWithScene set to true; clients leave it
        // as it is.
        if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer && !netObj.IsSpawned)
            netObj.Spawn(true);
    }

    /// <summary>
    /// The request always goes through the server, even on the host, so every peer receives the
    /// same ClientRpc.
    /// </summary>
    public void EjecutarAccion()
    {
        if (accionActivada)
            DesaparecerServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    private void DesaparecerServerRpc()
    {
        if (accionActivada)
            DesaparecerClientRpc();
    }

    [ClientRpc]
    private void DesaparecerClientRpc()
    {
        // activar is the resulting state: false hides the object, true shows it.
        if (objeto != null)
            objeto.SetActive(activar);
    }
}
