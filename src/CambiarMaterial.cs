/*
 * Replaces one material slot on a target object's MeshRenderer on every client. EjecutarAccion
 * takes the target's NetworkObjectId. A server broadcasts straight to clients, while a client
 * first asks the server through a ServerRpc, which then broadcasts. Each client finds the target
 * by ID among its spawned objects, so the target must be spawned on the network.
 */
using UnityEngine;
using Unity.Netcode;

public class CambiarMaterial : NetworkBehaviour, IEjecutable
{
    [SerializeField] private GameObject objeto;
    [SerializeField] private int indiceMaterial;
    [SerializeField] private Material nuevoMaterial;
    [Header("Configuración del objeto")]
    [SerializeField] private bool accionActivada = true;

    public void EjecutarAccion()
    {
        if (objeto == null || nuevoMaterial == null)
        {
            Debug.LogWarning("[CambiarMaterial] Objeto o material no asignado.");
            return;
        }

        // The network ID is what lets each client find its own copy of the target. A target with
        // no NetworkObject gets one added, and this call then ends without changing anything.
        NetworkObject netObj = objeto.GetComponent<NetworkObject>();
        if (netObj == null)
        {
            objeto.AddComponent<NetworkObject>();
            return;
        }

        ulong netId = netObj.NetworkObjectId;

        if (IsServer && accionActivada)
            AplicarMaterialClientRpc(netId, indiceMaterial);
        else if (accionActivada)
            AplicarMaterialServerRpc(netId, indiceMaterial);
    }

    /// <summary>
    /// RequireOwnership = false lets any client request the change, and the server checks its own
    /// accionActivada again before broadcasting.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void AplicarMaterialServerRpc(ulong netId, int indice)
    {
        if (accionActivada)
            AplicarMaterialClientRpc(netId, indice);
    }

    [ClientRpc]
    private void AplicarMaterialClientRpc(ulong netId, int indice)
    {
        if (!NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(netId, out NetworkObject netObj))
        {
            Debug.LogWarning($"[CambiarMaterial] No se encontró el objeto con ID: {netId}");
            return;
        }

        MeshRenderer renderer = netObj.GetComponent<MeshRenderer>();
        if (renderer == null)
        {
            Debug.LogWarning("[CambiarMaterial] El objeto no tiene MeshRenderer.");
            return;
        }

        // renderer.materials hands back a copy of the array, so the slot is edited in that copy
        // and written back; without the reassignment the renderer keeps its old materials. With 3
        // slots, indices 0 to 2 pass and 3 is rejected.
        Material[] materiales = renderer.materials;

        if (indice < 0 || indice >= materiales.Length)
        {
            Debug.LogWarning($"[CambiarMaterial] Índice {indice} fuera de rango. Total disponibles: {materiales.Length}");
            return;
        }

        materiales[indice] = nuevoMaterial;
        renderer.materials = materiales;
    }

    [ContextMenu("Ejecutar Acción")]
    private void EjecutarDesdeInspector()
    {
        EjecutarAccion();
    }
}
