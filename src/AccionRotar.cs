/*
 * Rotates a chosen GameObject to target Euler angles over time, in world or local space, and
 * repeats the rotation on each peer of a Netcode session. A client's call reaches the server by
 * ServerRpc. The server starts its own rotation coroutine and then broadcasts the target's
 * NetworkObjectId, the angles and the space flag by ClientRpc. Clients look up the object locally
 * and run the same delayed interpolation on it.
 */
using Unity.Netcode;
using UnityEngine;

public class AccionRotar : NetworkBehaviour, IEjecutable
{
    [Header("Configuración de Rotación")]
    [SerializeField] private bool accionActivada = true;
    /// <summary>
    /// Global writes eulerAngles in world space and Local writes localEulerAngles relative to the
    /// parent.
    /// </summary>
    [SerializeField] private TipoRotacion tipoRotacion;
    [SerializeField] private Vector3 coordenadas;
    [SerializeField] private GameObject objeto;

    [Header("Configuración de tiempo")]
    [SerializeField] private float tiempo = 1f;
    [SerializeField] private float retraso = 0f;

    public enum TipoRotacion { Global, Local }


    void Awake()
    {
        // Asegurar que el objeto tenga NetworkObject
        if (objeto != null)
        {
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


        if (IsServer && accionActivada)
        {
            EjecutarRotacion();
        }
        else if (accionActivada)
        {
            EjecutarAccionServerRpc();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void EjecutarAccionServerRpc()
    {
        if (!accionActivada || NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        // A peer that is neither server nor host cannot run the rotation for others, so it stops
        // here.
        if (!IsServer && !NetworkManager.IsHost)
        {
            return;
        }
        EjecutarRotacion();
    }

    private void EjecutarRotacion()
    {
        StartCoroutine(RotarConRetraso(objeto.transform, coordenadas, tipoRotacion == TipoRotacion.Global));

        if (objeto.TryGetComponent<NetworkObject>(out NetworkObject networkObj))
        {
            ulong netId = networkObj.NetworkObjectId;
            bool esGlobal = (tipoRotacion == TipoRotacion.Global);
            // Clients get the raw angles from the inspector; each peer normalises them itself in
            // RotarConRetraso.
            RotarObjetoClientRpc(netId, coordenadas, esGlobal);
        }
    }

    [ClientRpc]
    private void RotarObjetoClientRpc(ulong netId, Vector3 destinoEuler, bool esGlobal)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;

        if (!IsClient && !NetworkManager.IsHost) return;
        // The server, a host included, already rotates it in EjecutarRotacion.
        if (IsServer) return;



        // A target that is not spawned on this client is not found, and the call then does
        // nothing.
        if (NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(netId, out NetworkObject networkObj))
        {
            StartCoroutine(RotarConRetraso(networkObj.transform, destinoEuler, esGlobal));
        }
    }






    private System.Collections.IEnumerator RotarConRetraso(Transform objetivo, Vector3 destinoEuler, bool esGlobal)
    {
        if (retraso > 0)
        {
            yield return new WaitForSeconds(retraso);
        }

        // Going through a quaternion returns the angles as Unity reports them, each in 0 to 360;
        // for example, (0, -90, 0) comes back as (0, 270, 0).
        Quaternion rotacionObjetivo = Quaternion.Euler(destinoEuler);

        StartCoroutine(Rotar(objetivo, rotacionObjetivo.eulerAngles, esGlobal));
    }

    private System.Collections.IEnumerator Rotar(Transform objetivo, Vector3 destinoEuler, bool esGlobal)
    {
        // Each axis is interpolated on its own between the start and target angles; for example,
        // start (0,0,0), target (0,90,0) and tiempo 2 give (0,45,0) one second in.
        Vector3 rotacionInicial = esGlobal ? objetivo.eulerAngles : objetivo.localEulerAngles;
        float elapsed = 0f;

        while (elapsed < tiempo)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / tiempo);

            Vector3 rotacionActual = Vector3.Lerp(rotacionInicial, destinoEuler, t);

            if (esGlobal)
            {
                objetivo.eulerAngles = rotacionActual;
            }
            else
            {
                objetivo.localEulerAngles = rotacionActual;
            }

            yield return null;
        }

        if (esGlobal)
        {
            // Sets the exact target angles at the end, covering a last step with t below 1 and a
            // tiempo of zero or less.
            objetivo.eulerAngles = destinoEuler;
        }
        else
        {
            objetivo.localEulerAngles = destinoEuler;
        }
    }

    [ContextMenu("Ejecutar Acción")]
    private void EjecutarDesdeInspector()
    {
        EjecutarAccion();
    }
}
