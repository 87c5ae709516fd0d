/*
 * Runs a list of IEjecutable actions on every client when an allowed Disparador enters this
 * object's trigger. Only the server evaluates contacts. An identifier matches when some entry in
 * disparadoresPermitidos holds it and is enabled, and the server then sends a ClientRpc that runs
 * the actions locally on each client.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;

public class InteraccionDeContacto : NetworkBehaviour
{
    [System.Serializable]
    public class DisparadorSeleccion
    {
        public string identificador;
        public bool habilitado;
    }

    [Header("Identificadores de Disparadores")]
    [Tooltip("Marque los identificadores con los que se permitirá interacción")]
    [SerializeField] private List<DisparadorSeleccion> disparadoresPermitidos = new List<DisparadorSeleccion>();

    [Header("Acciones a ejecutar al hacer contacto")]
    [SerializeField] private List<NetworkBehaviour> acciones = new List<NetworkBehaviour>();

    private void OnTriggerEnter(Collider other)
    {
        if (!IsServer)
            return;

        Disparador disparador = other.GetComponent<Disparador>();
        if (disparador != null && EsDisparadorPermitido(disparador.identificador))
        {
            EjecutarAccionesClientRpc();
        }
    }

    /// <summary>
    /// This is a linear scan. Duplicate entries do no harm because one enabled match is enough to
    /// return true, and an empty list rejects every identifier.
    /// </summary>
    private bool EsDisparadorPermitido(string id)
    {
        foreach (var disparador in disparadoresPermitidos)
        {
            if (disparador.habilitado && disparador.identificador == id)
                return true;
        }
        return false;
    }

    [ClientRpc]
    private void EjecutarAccionesClientRpc()
    {
        foreach (var accion in acciones)
        {
            if (accion is IEjecutable ejecutable)
                ejecutable.EjecutarAccion();
        }
    }
}
