/*
 * Turns other actions on or off at run time by writing activar into a private bool field named
 * accionActivada on each listed NetworkBehaviour, found by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using Unity.Netcode;
using UnityEngine;

public class ActivarAccion : NetworkBehaviour, IEjecutable
{
    [SerializeField] private bool accionActivada = true;
    [SerializeField] private List<NetworkBehaviour> acciones = new List<NetworkBehaviour>();
    [SerializeField, Tooltip("Nuevo valor para 'accionActivada'")] private bool activar = true;

    public void EjecutarAccion()
    {
        if (!accionActivada) return;

        foreach (NetworkBehaviour obj in acciones)
        {
            if (obj == null) continue;

            // Null entries and types without a bool field of that name are skipped; the write is a
            // local assignment with no RPC, so other peers keep their own values.
            FieldInfo campo = obj.GetType().GetField("accionActivada", BindingFlags.NonPublic | BindingFlags.Instance);
            if (campo != null && campo.FieldType == typeof(bool))
            {
                campo.SetValue(obj, activar);
            }
        }
    }

    [ContextMenu("Ejecutar Acción")]
    private void EjecutarDesdeInspector()
    {
        EjecutarAccion();
    }
}
