/*
 * Scales a chosen GameObject to a target scale over time and keeps the change in step across a
 * Netcode session. A call to EjecutarAccion on a non-server peer is forwarded by ServerRpc. The
 * server starts its own scaling coroutine and then sends the object's NetworkObjectId by
 * ClientRpc. Each client then runs the same delay and interpolation locally.
 */
using Unity.Netcode;
using UnityEngine;

public class AccionEscalar : NetworkBehaviour, IEjecutable
{
    [Header("Configuración de Escala")]
    [SerializeField] private bool accionActivada = true;

    [SerializeField] private GameObject objeto;
    [SerializeField] private Vector3 escalaObjetivo = Vector3.one;
    [Header("Configuración de tiempo")]
    [SerializeField] private float tiempo = 1f;
    [SerializeField] private float retraso = 0f;


    void Awake()
    {
        // Asegurar que el objeto tenga NetworkObject
        if (objeto != null)
        {
            // Without a NetworkObject the target has no id, so EjecutarEscalado would scale it
            // only on the server and send nothing to clients.
            AsegurarNetworkObject(objeto);
        }
    }

    private void AsegurarNetworkObject(GameObject obj)
    {
        if (obj.GetComponent<NetworkObject>() == null)
        {
            obj.AddComponent<NetworkObject>();
        }
    }


    public void EjecutarAccion()
    {
        if (!accionActivada || objeto == null)
        {
            Debug.LogWarning(" Acción no ejecutada. Verifica configuración.");
            return;
        }

        // Si es el servidor, ejecuta la acción directamente
        if (IsServer && accionActivada)
        {
            EjecutarEscalado();
        }
        else if (accionActivada)
        {
            // RequireOwnership = false lets any client send this request, not only the owner of
            // this object.
            EjecutarAccionServerRpc();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void EjecutarAccionServerRpc()
    {
        // This is checked again on the server, so the server's own value of accionActivada
        // decides, whatever the sender saw.
        if (!accionActivada || NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        if (!IsServer && !NetworkManager.IsHost)
        {
            return;
        }

        EjecutarEscalado();
    }

    private void EjecutarEscalado()
    {
        StartCoroutine(EscalarConRetraso(objeto.transform, escalaObjetivo));

        if (objeto.TryGetComponent<NetworkObject>(out NetworkObject networkObj))
        {
            ulong objetivoNetworkId = networkObj.NetworkObjectId;
            // Each client looks this id up among its spawned objects and does nothing if the
            // object is not spawned there.
            EscalarObjetoClientRpc(objetivoNetworkId, escalaObjetivo);
        }
    }

    [ClientRpc]
    private void EscalarObjetoClientRpc(ulong netId, Vector3 nuevaEscala)
    {

        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        if (!IsClient && !NetworkManager.IsHost)
        {
            return;
        }

        // The server, a host included, already scales in EjecutarEscalado.
        if (IsServer)
        {
            return;
        }

        if (NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(netId, out NetworkObject networkObj))
        {
            StartCoroutine(EscalarConRetraso(networkObj.transform, nuevaEscala));
        }
    }

    private System.Collections.IEnumerator EscalarConRetraso(Transform objetivo, Vector3 destino)
    {
        if (retraso > 0)
        {
            // WaitForSeconds counts scaled time, so Time.timeScale stretches or pauses the delay.
            yield return new WaitForSeconds(retraso);
        }

        StartCoroutine(Escalar(objetivo, destino));
    }

    private System.Collections.IEnumerator Escalar(Transform objetivo, Vector3 destino)
    {

        Vector3 inicio = objetivo.localScale;
        float elapsed = 0f;
        while (elapsed < tiempo)
        {
            elapsed += Time.deltaTime;
            // For example, tiempo = 1 with frames of 0.25 s gives t = 0.25, 0.5, 0.75 and then 1;
            // if tiempo is zero or less the loop never runs.
            float t = Mathf.Clamp01(elapsed / tiempo);
            objetivo.localScale = Vector3.Lerp(inicio, destino, t);
            yield return null;
        }

        // Snaps to the exact target, because the last Lerp step may stop short of it and a
        // non-positive tiempo skips the loop entirely.
        objetivo.localScale = destino;
        Debug.Log($"Escalado completado en {tiempo} segundos.");
    }

    [ContextMenu("Ejecutar Acción")]
    private void EjecutarDesdeInspector()
    {
        EjecutarAccion();
    }
}
