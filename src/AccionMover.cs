/*
 * Moves a chosen GameObject to given coordinates over time, in world or parent-relative space, and
 * mirrors the move on every peer in a Netcode session. A client's request goes to the server by
 * ServerRpc. The server starts its own movement coroutine and then broadcasts the target's
 * NetworkObjectId, the destination and the space flag by ClientRpc. Each client resolves that id
 * locally and runs the same delay and interpolation, so it starts timing when the RPC arrives.
 */
using Unity.Netcode;
using UnityEngine;


public class AccionMover : NetworkBehaviour, IEjecutable
{
    [Header("Configuración de Movimiento")]
    [SerializeField] private bool accionActivada = true;
    /// <summary>
    /// Global drives position (world space) and Local drives localPosition (relative to the
    /// parent); clients receive this choice as the esGlobal flag.
    /// </summary>
    [SerializeField] private TipoCoordenada tipoCoordenada;
    [SerializeField] private Vector3 coordenadas;
    [SerializeField] private GameObject objeto;
    [Header("Configuración de tiempo")]
    [SerializeField] private float tiempo = 1f;
    [SerializeField] private float retraso = 0f;

    public enum TipoCoordenada { Global, Local }


    void Awake()
    {
        // Asegurar que el objeto tenga NetworkObject
        if (objeto != null)
        {
            // If objeto is unset nothing is added here, and EjecutarAccion later refuses to run.
            AsegurarNetworkObject(objeto);
        }
    }

    private void AsegurarNetworkObject(GameObject objeto)
    {
        if (objeto.GetComponent<NetworkObject>() == null)
        {
            objeto.AddComponent<NetworkObject>();
        }
    }

    public void EjecutarAccion()
    {
        if (!accionActivada || objeto == null)
        {
            Debug.LogWarning("Acción no ejecutada. Verifica configuración.");
            return;
        }
        // Si es el servidor, ejecuta la acción directamente
        if (IsServer && accionActivada)
        {
            EjecutarMovimiento();
        }
        // Si no es el servidor, envía la acción al servidor
        else if (accionActivada)
        {
            EjecutarAccionServerRpc();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void EjecutarAccionServerRpc()
    {
        // The server checks its own flag and its connection state before moving anything for a
        // remote caller.
        if (!accionActivada || NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        if (!IsServer && !NetworkManager.IsHost)
        {
            return;
        }
        EjecutarMovimiento();
    }

    private void EjecutarMovimiento()
    {
        // The server moves its own copy first and then broadcasts; clients receive the same
        // destination and the same space flag that the local coroutine got.
        StartCoroutine(MoverConRetraso(objeto.transform, coordenadas, tipoCoordenada == TipoCoordenada.Global));

        if (objeto.TryGetComponent<NetworkObject>(out NetworkObject networkObj))
        {
            ulong netId = networkObj.NetworkObjectId;
            bool esGlobal = (tipoCoordenada == TipoCoordenada.Global);
            MoverObjetoClientRpc(netId, coordenadas, esGlobal);
        }
    }

    [ClientRpc]
    private void MoverObjetoClientRpc(ulong netId, Vector3 destino, bool esGlobal)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;
        if (!IsClient && !NetworkManager.IsHost) return;
        // The server, a host included, already moves it in EjecutarMovimiento.
        if (IsServer) return;

        // Lookup is by network id, so clients move their own instance of the object and skip it if
        // it is not spawned for them.
        if (NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(netId, out NetworkObject networkObj))
        {
            StartCoroutine(MoverConRetraso(networkObj.transform, destino, esGlobal));
        }
    }

    private System.Collections.IEnumerator MoverConRetraso(Transform objetivo, Vector3 destino, bool esGlobal)
    {
        if (retraso > 0)
        {
            yield return new WaitForSeconds(retraso);
        }

        StartCoroutine(Mover(objetivo, destino, esGlobal));
    }


    private System.Collections.IEnumerator Mover(Transform objetivo, Vector3 destino, bool esGlobal)
    {
        // The start is read after the delay, in the same space as destino; for example, local
        // start (0,0,0), destino (0,2,0) and tiempo 2 give (0,1,0) after one second.
        Vector3 inicio = esGlobal ? objetivo.position : objetivo.localPosition;
        float elapsed = 0f;

        while (elapsed < tiempo)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / tiempo);

            if (esGlobal)
            {
                objetivo.position = Vector3.Lerp(inicio, destino, t);
            }
            else
            {
                objetivo.localPosition = Vector3.Lerp(inicio, destino, t);
            }

            yield return null;
        }

        if (esGlobal)
        {
            // Lands exactly on destino even when the last frame's t was below 1 or the loop never
            // ran.
            objetivo.position = destino;
        }
        else
        {
            objetivo.localPosition = destino;
        }

        Debug.Log($"Movimiento completado en {tiempo} segundos.");
    }

    [ContextMenu("Ejecutar Acción")]
    private void EjecutarDesdeInspector()
    {
        // Runs the move from the component's Inspector context menu through the same checks as a
        // normal call.
        EjecutarAccion();
    }
}
